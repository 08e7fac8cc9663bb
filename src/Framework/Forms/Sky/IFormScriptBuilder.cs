using System.Drawing;
using System.Linq;

using NORLETEC.Framework.Forms.Sky;
using NORLETEC.Framework.Forms.Collections;

namespace NORLETEC.Framework.Forms.Sky
{
	internal interface IFormScriptBuilder
	{
		/// <summary>Add a script method to the program class.</summary>
		/// <param name="expression">The CS expression to convert and add to the script owner type.</param>
		/// <param name="defaultValue">A value to use from native form scripting until</param>
		/// <returns>The method id.</returns>
		int AddOnDisplay(string expression, bool defaultValue);
		/// <summary>
		/// These take defaults, as AddOnDisplay does, for the value used when the script gives
		/// none.
		/// </summary>
		int AddOnLocation(string expression, Point defaultValue);
		int AddOnSize(string expression, Size defaultValue);

		/// <summary>
		/// Builds the script source for the form from the methods added so far.
		/// </summary>
		string CreateSource(string formId);
	}
}
