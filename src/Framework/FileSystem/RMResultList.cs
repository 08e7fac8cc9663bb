/*
 * Holds rule results in a private List<IRMResult> and exposes them through both IList<IRMResult>
 * and IRMResultList, with every member passing straight through to that list. RMResultReader fills
 * it with Add in stream order, and RMResultWriter walks it by Count and indexer, so index order is
 * record order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace NORLETEC.Framework.FileSystem
{
    [ComVisible(false)]
    internal class RMResultList : IList<IRMResult>, IRMResultList
    {
        #region Interface

        public RMResultList()
        {
            _TheList = new List<IRMResult>();
        }

        public int IndexOf(IRMResult item)
        {
            return _TheList.IndexOf(item);
        }

        public void Insert(int index, IRMResult item)
        {
            _TheList.Insert(index, item);
        }

        public void RemoveAt(int index)
        {
            _TheList.RemoveAt(index);
        }

        public IRMResult this[int index]
        {
            get { return _TheList[index]; }
            set { _TheList[index] = value; }
        }

        public void Add(IRMResult item)
        {
            _TheList.Add(item);
        }

        public void Clear()
        {
            _TheList.Clear();
        }

        public bool Contains(IRMResult item)
        {
            return _TheList.Contains(item);
        }

        public void CopyTo(IRMResult[] array, int arrayIndex)
        {
            _TheList.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get { return _TheList.Count; }
        }

        public bool IsReadOnly
        {
            // Always false, because Add, Insert, Remove and Clear all change the underlying list.
            get { return false; }
        }

        public bool Remove(IRMResult item)
        {
            return _TheList.Remove(item);
        }

        public IEnumerator<IRMResult> GetEnumerator()
        {
            return _TheList.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _TheList.GetEnumerator();
        }

        /// <summary>
        /// This explicit IRMResultList enumerator returns the same underlying enumerator as the
        /// generic one, so every enumeration path sees the same items in the same order.
        /// </summary>
        IEnumerator IRMResultList.GetEnumerator()
        {
            return _TheList.GetEnumerator();
        }

        #endregion Interface

        #region Data

        /// <summary>
        /// Created once in the constructor and never replaced, so every forwarded call works on the
        /// same list.
        /// </summary>
        private readonly List<IRMResult> _TheList;

        #endregion Data

    }
}
