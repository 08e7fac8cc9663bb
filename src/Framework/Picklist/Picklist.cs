/*
 * Holds every picklist item list read from a file and answers lookups by tag. GetItems reduces a
 * full tag path to its tag name, merges the items of every list whose name matches, and sorts them
 * ascending by OrderValue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NORLETEC.Framework;

namespace NORLETEC.Framework.Picklist
{
	internal class Picklist
	{
		public List<PicklistItemList> ItemLists { get; set; }

		public Picklist()
		{
			ItemLists = new List<PicklistItemList>();
		}


		public IEnumerable<PicklistItem> GetItems(string fullTagpath)
		{
			string tagname = fullTagpath.GetTagName();
			List<PicklistItem> foundItems = new List<PicklistItem>();

			foreach (var pl in ItemLists.Where(l => l.TagName.IsEqualTo(tagname)))
			{
				foundItems.AddRange(pl.Items.Values);
			}

			foundItems.Sort(ItemCompare);

			return foundItems;
		}

		/// <summary>
		/// Compares OrderValue only. List.Sort is unstable, so items with equal order may come back
		/// in any order.
		/// </summary>
		public static int ItemCompare(PicklistItem x, PicklistItem y)
		{
			if (x.OrderValue == y.OrderValue)
			{
				return 0;
			}

			if (x.OrderValue < y.OrderValue)
			{
				return -1;
			}
			return 1;
		}
	}
}
