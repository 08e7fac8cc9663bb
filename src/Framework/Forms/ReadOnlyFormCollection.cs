/*
 * Wraps a form list as read-only and adds lookup by form ID.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace NORLETEC.Framework.Forms
{
	class ReadOnlyFormCollection : ReadOnlyCollection<Form>
	{
		public ReadOnlyFormCollection(IList<Form> list)
			: base(list)
		{
		}

		public Form this[string formId]
		{
			get
			{
				// The match ignores case, and First throws when no form matches.
				return this.First(x => 0 == string.Compare(x.FormId, formId, true));
			}
		}
	}
}
