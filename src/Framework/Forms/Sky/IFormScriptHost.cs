using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Drawing;

using NORLETEC.Framework.Forms.Sky;
using NORLETEC.Framework.Forms.Collections;

namespace NORLETEC.Framework.Forms.Sky {
	internal interface IFormScriptHost	{

		/// <summary>Compiles and adds a form script.</summary>
		/// <param name="formId">The form id.</param>
		/// <param name="scriptSource">The script source.</param>
		/// <returns>The compiler results.</returns>
		CompilerResults AddScript(string formId, string scriptSource);

		/// <summary>
		/// methodId is the id returned by the matching Add call when the script was built.
		/// </summary>
		bool CallOnDisplay(IScriptDataSource dataSource, string formId, int methodId);
		// When used in FormDefinition to
		// replace boolean resource.
		bool CallOnDisplay(IScriptDataSource dataSource,	string formId, int methodId, bool defaultValue);
		/// <summary>
		/// The defaultValue overloads return the default when no script method gives a result.
		/// </summary>
		Point CallOnLocation(IScriptDataSource dataSource, string formId, int methodId, Point defaultValue);
		Size CallOnSize(IScriptDataSource dataSource, string formId, int methodId, Size defaultValue);
	}

	/// <summary>Supplies option values to form scripts.</summary>
	public interface IScriptDataSource {

		/// <summary>
		/// Each overload returns the default when the named option is not set.
		/// </summary>
		[Description("return a integer option value.")]
		int OptionValue(string name, int defaultValue);

		[Description("return a boolean option value.")]
		bool OptionValue(string name, bool defaultValue);

		[Description("return a string option value.")]
		string OptionValue(string name, string defaultValue);
	}
}
