/*
 * Declares a COM-friendly list of review results.
 */
using System.Runtime.InteropServices;

namespace NORLETEC.Framework.FileSystem {
	public interface IRMResultList {
		int Count { get; }
		/// <summary>
		/// Dispatch id 0 makes the indexer the COM default member.
		/// </summary>
		[DispId(0)]
		IRMResult this[int index] { get; set; }
		/// <summary>
		/// Id -4 lets COM clients enumerate the list with For Each.
		/// </summary>
		[DispId(-4)]
		System.Collections.IEnumerator GetEnumerator();
		int IndexOf(IRMResult item);
		void Insert(int index, IRMResult item);
		void RemoveAt(int index);
		void Add(IRMResult item);
		void Clear();
		bool Contains(IRMResult item);
		void CopyTo(IRMResult[] array, int arrayIndex);
	}
}
