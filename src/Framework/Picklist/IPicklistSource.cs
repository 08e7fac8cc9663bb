using System;
using System.Collections.Generic;

namespace NORLETEC.Framework.Picklist
{
	/// <summary>
	/// A loadable source of picklist information.
	/// </summary>
	internal interface IPicklistSource : IDisposable
	{
		IEnumerable<String> GetGlobalTags();

		Byte[] ReadGlobalTag(String globalTag);

		IEnumerable<String> GetForms();

		IEnumerable<PicklistData> ReadFormTags(String formId);
	}
}
