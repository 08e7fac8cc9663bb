using System.Diagnostics;

namespace NORLETEC.Framework
{
	/// <summary>
	/// Trace switches of the framework, set in the application's configuration file.
	/// </summary>
	internal static class Switches
	{
		/// <summary>
		/// When enabled, caught exceptions are written to the trace listeners.
		/// </summary>
		public static readonly BooleanSwitch TraceExceptions = new BooleanSwitch("TraceExceptions", "Trace caught exceptions.");
	}
}
