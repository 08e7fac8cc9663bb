/*
 * Declares a list of pak entries with a dirty flag, lookup by moniker or command line, and the
 * form ids it holds.
 */
using System.Collections.Generic;

namespace NORLETEC.Framework.FileSystem {
	public interface IPakEntryList : IList<IPakEntry> {
		bool Dirty { get; } 
		new int Count { get; }
		new IPakEntry this[int index] { get; set; }
		/// <summary>
		/// Returns the non-generic enumerator and hides the generic one from IEnumerable of
		/// IPakEntry.
		/// </summary>
		new System.Collections.IEnumerator GetEnumerator();	// pulls interface for Enumeration from IEnumerable
		new int IndexOf(IPakEntry item);
		new void Insert(int index, IPakEntry item);
		new void RemoveAt(int index);
		new void Add(IPakEntry item);
		new void Clear();
		new bool Contains(IPakEntry item);
		new void CopyTo(IPakEntry[] array, int arrayIndex);
		bool ContainsEntryByMoniker(string theMoniker);
		bool ContainsEntryByCommandLine(string theCommandLine);
		IEnumerable<string> FormIds { get; }
	}
}
