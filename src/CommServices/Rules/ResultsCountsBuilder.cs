/*
 * Turns the per-category counts of a RuleResults into one English sentence, skipping categories
 * with zero count and joining the rest with ", ", " and " and a closing ".". Example: 2 errors, 1
 * warning and 3 info messages give "2 errors, 1 warning and 3 other messages.". When every count
 * is zero, the result is empty.
 */
using System.Collections.Generic;

namespace NORLETEC.CommServices.Rules
{
	internal class ResultsCountsBuilder
	{
		public struct Item
		{
			public string Template;
			public int Count;

			/// <summary>
			/// Adds "s" only for counts above 1. Zero-count items never reach here from Build, so
			/// "0 error" does not appear.
			/// </summary>
			public override string ToString()
			{
				var result = string.Format(Template, Count);
				if (Count > 1)
				{
					result += "s";
				}
				return result;
			}
		}

		/// <summary>
		/// These templates are public and can be replaced before Build is called. Each must contain
		/// {0} for the count.
		/// </summary>
		public string ErrorTempl = "{0} error";
		public string ClientTempl = "{0} client specific requirement";
		public string WarningTempl = "{0} warning";
		public string AckTempl = "{0} acknowledged response";
		public string OtherTempl = "{0} other message";

		private IList<Item> _items = new List<Item>();

		#region METHODS
		/// <summary>
		/// Rebuilds the item list on each call in a fixed order: errors, client requirements,
		/// warnings, acknowledgements, others. The separator after each item depends on how many
		/// later items are non-zero.
		/// </summary>
		public string Build(RuleResults results)
		{
			_items = new List<Item>(
				new[] {
					new Item{Template = ErrorTempl, Count = results.ErrorCount},
					new Item{Template = ClientTempl, Count = results.CustomCount},
					new Item{Template = WarningTempl, Count = results.WarningCount},
					new Item{Template = AckTempl, Count = results.ResponseAckCount},
					new Item{Template = OtherTempl, Count = results.InfoCount}
				});

			string builtTemplate = string.Empty;

			for (int index = 0; index < _items.Count; index++)
			{
				if (HaveItemsAtIndex(index))
				{
					builtTemplate += GetCurrentItem(index);
				}
			}

			return builtTemplate;
		}
		#endregion

		#region METHODS : private
		/// <summary>
		/// Separator choice traced for counts error 2, warning 1, other 3: the error has 2 non-zero
		/// items after it, so it gets ", "; the warning has 1, so it gets " and "; the other has
		/// none, so it gets ".".
		/// </summary>
		private string GetCurrentItem(int index)
		{
			string currItem = _items[index].ToString();

			if (MultipleItemsAhead(index))
			{
				currItem += ", ";
			}
			else if (SingleItemAhead(index))
			{
				currItem += " and ";
			}
			else
			{
				currItem += ".";
			}

			return currItem;
		}

		private bool SingleItemAhead(int index)
		{
			return GetItemsAhead(index) == 1;
		}

		private bool MultipleItemsAhead(int index)
		{
			return GetItemsAhead(index) > 1;
		}

		private int GetItemsAhead(int index)
		{
			int itemCount = 0;

			index++;

			for (; index < _items.Count; index++)
			{
				if (_items[index].Count > 0)
				{
					itemCount++;
				}
			}

			return itemCount;
		}

		private bool HaveItemsAtIndex(int index)
		{
			if (_items[index].Count > 0)
				return true;
			else
				return false;
		}

		#endregion
	}
}
