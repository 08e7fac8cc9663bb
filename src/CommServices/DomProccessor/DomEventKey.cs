/*
 * Identifies a DOM event registration by event type and element id, and serves as its own equality
 * comparer. Ids match ignoring case, and the hash upper-cases the type name joined to the id so
 * that keys which compare equal also hash alike.
 */
using System;
using System.Collections.Generic;

namespace NORLETEC.CommServices.DomProccessor
{
    internal class DomEventKey : IEqualityComparer<DomEventKey>
    {
        public static readonly DomEventKey Empty = new DomEventKey();

        public DomEventKey()
        {
            Type      = DomEvent.none;
            ElementId = string.Empty;
        }

        public DomEvent Type { get; set; }
        public string ElementId { get; set; }

        #region IEqualityComparer<DomEventKey> Members

        public bool Equals(DomEventKey x, DomEventKey y)
        {
            return x.Type == y.Type && 0 == string.Compare(x.ElementId, y.ElementId, StringComparison.CurrentCultureIgnoreCase);
        }

        public int GetHashCode(DomEventKey obj)
        {
            return (obj.Type.ToString() + obj.ElementId).ToUpper().GetHashCode();
        }

        #endregion
    }
}
