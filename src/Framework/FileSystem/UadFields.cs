using System;
using System.Collections.Generic;

namespace NORLETEC.Framework.FileSystem
{
    internal partial class UadFields
    {
        /// <summary>
        /// Keyed by form id.
        /// </summary>
        private static IDictionary<string, IList<string>> _UadFields;


        /// <summary>
        /// Gets collection of names of UAD fields for the given form
        /// </summary>
        /// <returns>UAD fields</returns>
        public static IEnumerable<string> ForForm(string formId)
        {
            // ContainsKey throws ArgumentNullException for a null formId; an unknown form yields
            // an empty array rather than null.
            if (_UadFields.ContainsKey(formId))
                return _UadFields[formId];
            return new String[0];
        }
    }
}
