/*
 * Pairs a tag name with the data parsed from a linked picklist entry. Both start empty.
 */
using System.Diagnostics;

namespace NORLETEC.Framework.Picklist
{
	[DebuggerDisplay("{TagName} {Data}")]
	internal class LinkedItem
	{
		public string TagName { get; set; }
		public string Data { get; set; }

		public LinkedItem()
		{
			TagName = string.Empty;
			Data = string.Empty;
		}
	}
}
