/*
 * A plain list of FormFunction items that adds nothing to List<T>.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace NORLETEC.Framework.Forms
{
	[ComVisible(false)]
	internal class CodeVector : List<FormFunction>
	{
		public CodeVector()
		{
		}
	}
}
