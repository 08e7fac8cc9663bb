using System;
using System.Runtime.InteropServices;

namespace NORLETEC.Framework.FileSystem
{
	/// <summary>
	/// Summary description for CompoundStreamEventArgs.
	/// </summary>
	public class CompoundStreamEventArgs : EventArgs
	{
		/// <summary>
		/// The name of the stream being deleted.
		/// </summary>
		public readonly string StreamName;

		/// <summary>
		/// The name is stored as given; null is not rejected.
		/// </summary>
		public CompoundStreamEventArgs(string streamName)
		{
			StreamName = streamName;
		}
	}

	/// <summary>
	/// Manage eventargs for the ICompoundFile
	/// </summary>
	[Serializable]
	[ComVisible(true)]
	public delegate void CompoundStreamEventHandler(object sender, CompoundStreamEventArgs e);
}
