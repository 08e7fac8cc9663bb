/*
 * One decoded picklist entry: its sort order and type, a label, and either plain data or linked
 * tag/data pairs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace NORLETEC.Framework.Picklist
{
	[DebuggerDisplay("{ListLabel}")]
	internal class PicklistItem
	{
		public readonly String Separator = "|";
		public UInt32 OrderValue { get; set; }
		public PicklistType PicklistType { get; set; }
		public String Label { get; set; }
		public String Data { get; set; }
		public List<LinkedItem> LinkedItems { get; private set; }

		/// <summary>
		/// Debugger text; for example, order 3 with label "Yes" gives "3 - Yes".
		/// </summary>
		public String ListLabel
		{
			get { return String.Format("{0} - {1}", OrderValue, Label); }
		}

		/// <summary>
		/// Items with empty labels are treated as invalid.
		/// </summary>
		public Boolean Valid
		{
			get { return !String.IsNullOrEmpty(Label); }
		}

		public PicklistItem()
		{
			Label = String.Empty;
			Data = String.Empty;
			LinkedItems = new List<LinkedItem>();
		}
	}
}
