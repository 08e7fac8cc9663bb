/*
 * Pairs a tag name and location id with the results taken from an IRMResultList.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace NORLETEC.Framework.FileSystem
{
    [DebuggerDisplay("Tag: {TagName} contains {_results.Count} rules.")]
    internal class TaggedRMResult : ITaggedRMResult
    {
        private IList<IRMResult> _results;

        public TaggedRMResult(IRMResultList list) {
            _results = new List<IRMResult>();
            // Copies the items by index into a new list, so later changes to the source list don't
            // show up in Results; a null list throws here.
            for(int i = 0; i < list.Count; i++) {
                _results.Add(list[i]);
            }
        }

        #region Implementation of ITaggedRMResult

        public long LocationId { get; set; }

        public string TagName { get; set; }

        public IEnumerable<IRMResult> Results
        {
            // Returns the internal list itself, typed as IEnumerable.
            get { return _results; }
        }

        #endregion
    }
}
