/*
 * Items of one tag, keyed by label without regard to case.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace NORLETEC.Framework.Picklist
{
	[DebuggerDisplay("{TagName}")]
	internal class PicklistItemList
	{
		public String TagName { get; set; }
		public Dictionary<String, PicklistItem> Items;

		public PicklistItemList()
		{
			TagName = String.Empty;
			Items = new Dictionary<String, PicklistItem>(StringComparer.OrdinalIgnoreCase);
		}

		/// <summary>
		/// A label already present in any letter case throws ArgumentException, and a null label
		/// throws ArgumentNullException. The catch rethrows both unchanged.
		/// </summary>
		public void Add(PicklistItem item)
		{
			try
			{
				Items.Add(item.Label, item);
			}
			catch (Exception)
			{
				throw;
			}
		}
	}
}
