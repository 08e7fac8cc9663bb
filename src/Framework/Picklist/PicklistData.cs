/*
 * Pairs a tag name with the raw picklist bytes of that tag.
 */
using System;

namespace NORLETEC.Framework.Picklist
{
	internal class PicklistData
	{
		public String TagName { get; set; }
		public Byte[] Data { get; set; }
	}
}
