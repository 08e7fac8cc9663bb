using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace NORLETEC.Framework.FileSystem
{
	/// <summary>
	/// Summary description for PakEntryList.
	/// </summary>
	[ComVisible(true), ComDefaultInterface(typeof(IPakEntryList)), ClassInterface(ClassInterfaceType.None)]
	internal class PakEntryList : List<PakEntry>, IPakEntryList
	{
		#region Constants

		/// <summary>
		/// These names match ConfigIniFile's section and key names, and both must stay in step for
		/// load and save to agree.
		/// </summary>
		public const string PakSection = "Pack";
		public const string OrderKey = "Order";
		public const string OptionsSection = "Options";
		#endregion

		#region Constructors
		public PakEntryList(IIniFile rapidIniFile)
		{
			IniFile = rapidIniFile;
		}
		#endregion

		#region Variables

		public bool Dirty { get; set; }
		public IIniFile IniFile { get; private set; }
		#endregion

		#region IPakEntryList Members

		/// <summary>
		/// Add, Insert and the indexer setter are not overridden, so they do not set Dirty. Callers
		/// replacing entries must set Dirty themselves or Save skips the Pack rewrite.
		/// </summary>
		public new void Clear()
		{
			base.Clear();
			Dirty = true;
		}

		/// <summary>
		/// Dirty is set only when something was actually removed.
		/// </summary>
		public new bool Remove(PakEntry pakEntry)
		{
			bool removed = base.Remove(pakEntry);
			if (removed)
			{
				Dirty = true;
			}
			return removed;
		}

		public new void RemoveAt(int index)
		{
			base.RemoveAt(index);
			Dirty = true;
		}

		public new void RemoveRange(int index, int count)
		{
			base.RemoveRange(index, count);
			Dirty = true;
		}
		#endregion

	}
}
