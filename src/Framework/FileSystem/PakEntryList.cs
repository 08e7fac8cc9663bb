/*
 * Ordered, editable list of pak entries that records whether it has been changed. Insert,
 * RemoveAt, RemoveRange, the indexer setter, Add, Clear and Remove all set Dirty, while reads and
 * lookups leave it alone. An owner can therefore load entries and then reset Dirty to false, so
 * that only later edits count as changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace NORLETEC.Framework.FileSystem
{
	/// <summary>
	/// Summary description for PakEntryList.
	/// </summary>
	[ComVisible(true), ComDefaultInterface(typeof(IPakEntryList)), ClassInterface(ClassInterfaceType.None)]
	internal class PakEntryList : IPakEntryList
	{
		#region Constants

		public const string PakSection = "Pack";
		public const string OrderKey = "Order";
		public const string OptionsSection = "Options";
		#endregion

		private List<IPakEntry> _TheList;

		#region Constructors
		public PakEntryList(IIniFile rapidIniFile)
		{
			this.Dirty = false;

			// A null INI file is refused with ArgumentNullException before the list is created.
			if (rapidIniFile == null)
			{
				throw new System.ArgumentNullException();
			}
			IniFile = rapidIniFile;
			_TheList = new List<IPakEntry>();
		}
		#endregion

		#region Variables

		/// <summary>
		/// Gets or sets a value indicating whether this list is modified.
		/// </summary>
		/// <value>True if this list is modified; otherwise, false.</value>
		public bool Dirty { get; set; }
		public IIniFile IniFile { get; private set; }
		#endregion

        #region IPakEntryList Members

        /// <summary>
        /// List of form ids associated with this report.
        /// </summary>
        /// <value>List of form ids associated with this report.</value>

        public IEnumerable<string> FormIds
        {
            get
            {
                // Projects each entry's Moniker, in list order, into a new List. The result is a
                // snapshot that later edits to this list don't change.
                return this.Select(entry => entry.Moniker).ToList();
            }
        }

        /// <summary>
        /// Determine whether the entry exists.
        /// </summary>
        /// <param name="theMoniker">The entry moniker.</param>
        /// <returns>True if the entry exists in the list; otherwise, false.</returns>
        public bool ContainsEntryByMoniker(string theMoniker)
        {
            // A null or empty moniker throws ArgumentException rather than returning false.
            if (String.IsNullOrEmpty(theMoniker))
            {
                throw new System.ArgumentException();
            }

            foreach (IPakEntry entry in _TheList)
            {
                // The comparison ignores case, so "ABC" matches an entry whose moniker is "abc",
                // and the first match returns true.
                if (String.Compare(entry.Moniker, theMoniker, true) == 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Determine whether the commandline exists.
        /// </summary>
        /// <param name="theCommandLine">The commandline to test.</param>
        /// <returns>True if the commandline exists in the list; otherwise, false.</returns>
        public bool ContainsEntryByCommandLine(string theCommandLine)
        {
            // A null or empty command line throws ArgumentException rather than returning false.
            if (String.IsNullOrEmpty(theCommandLine))
            {
                throw new System.ArgumentException();
            }

            foreach (IPakEntry entry in _TheList)
            {
                // Compares the whole command line text ignoring case, not its individual
                // comma-separated arguments.
                if (String.Compare(entry.CommandLineText, theCommandLine, true) == 0)
                {
                    return true;
                }
            }
            return false;
        }

        #endregion

        #region IList<IPakEntry> Members

        public int IndexOf(IPakEntry item)
        {
            // Uses the entries' default equality and returns -1 when the item is absent.
            return _TheList.IndexOf(item);
        }

        public void Insert(int index, IPakEntry item)
        {
            // An out-of-range index throws here, before Dirty is touched, so a failed insert
            // leaves the list clean; RemoveAt, RemoveRange, the indexer setter and Add behave the
            // same way.
            _TheList.Insert(index, item);
            this.Dirty = true;
        }

        public void RemoveAt(int index)
        {
            _TheList.RemoveAt(index);
            this.Dirty = true;
        }

        public void RemoveRange(int index, int count)
        {
            _TheList.RemoveRange(index, count);
            this.Dirty = true;
        }

        public IPakEntry this[int index]
        {
            get
            {
                return _TheList[index];
            }
            set
            {
                // Replacing an entry counts as a change even when the new entry equals the old
                // one.
                _TheList[index] = value;
                this.Dirty = true;
            }
        }

        #endregion

        #region ICollection<IPakEntry> Members

        public void Add(IPakEntry item)
        {
            _TheList.Add(item);
            this.Dirty = true;
        }

        public void Clear()
        {
            // Clearing a list that is already empty still sets Dirty.
            _TheList.Clear();
            this.Dirty = true;
        }

        public bool Contains(IPakEntry item)
        {
            return _TheList.Contains(item);
        }

        public void CopyTo(IPakEntry[] array, int arrayIndex)
        {
            if (_TheList != null)
                _TheList.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get
            {
                int count = 0;
                if (_TheList != null)
                    count = _TheList.Count;
                return count;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return false;
            }
        }

        public bool Remove(IPakEntry item)
        {
            // Dirty is set before the removal, so it stays true even when the item was not found
            // and false is returned.
            this.Dirty = true;
            return _TheList.Remove(item);
        }

        #endregion

        #region IEnumerable<IPakEntry> Members

        public IEnumerator<IPakEntry> GetEnumerator()
        {
            return _TheList.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _TheList.GetEnumerator();
        }

        /// <summary>
        /// The non-generic enumerator declared by IPakEntryList hands out the same list enumerator,
        /// which throws InvalidOperationException if the list is changed mid-enumeration.
        /// </summary>
        System.Collections.IEnumerator IPakEntryList.GetEnumerator()
        {
            return _TheList.GetEnumerator();
        }

        #endregion

	}
}
