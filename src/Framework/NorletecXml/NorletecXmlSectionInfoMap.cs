/*
 * Classifies a section name as subject, sales comparable or other, and takes the comparable's
 * number from it. The regexes are tried in order and are not anchored, so they match anywhere in
 * the name: COMP_SALES_12_X gives salescomp and 12. Any name containing SUBJECT gives subject with
 * number 0, even if it also names a comparable.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace NORLETEC.Framework.NorletecXml
{
    class NorletecXmlSectionInfoMap
    {
        #region NESTED ENTRY TYPES

        private class MapEntry
        {
            public string Type { get; private set; }
            public Regex NameRegex { get; private set; }

            public MapEntry(Regex nameRegex, string type)
            {
                NameRegex = nameRegex;
                Type = type;
            }
        }

        #endregion

        #region PRIVATE PROPERTIES

        #region STATIC FIELD INITIALIZATION

        static readonly IList<MapEntry> _mapEntries = new List<MapEntry>()
        {
            new MapEntry(new Regex(@"SUBJECT", RegexOptions.IgnoreCase), "subject"),
            new MapEntry(new Regex(@"COMP_SALES_(?<num>\d[\d]*)", RegexOptions.IgnoreCase), "salescomp"),
            new MapEntry(new Regex(@"SALES_COMP_(?<num>\d[\d]*)", RegexOptions.IgnoreCase), "salescomp")
                                                                                };

        #endregion

        #endregion

        #region PUBLIC METHODS

        /// <summary>
        /// Defaults to other and 0 when no regex matches. int.Parse throws OverflowException for a
        /// digit run too large for int.
        /// </summary>
        public static void GetSectionTypeAndNumber(string sectionName, out string type, out int number)
        {
            type = "other";
            number = 0;

            foreach (MapEntry mapEntry in _mapEntries)
            {
                Match m = mapEntry.NameRegex.Match(sectionName);
                if (m.Success)
                {
                    type = mapEntry.Type;
                    if (m.Groups["num"].Success)
                        number = int.Parse(m.Groups["num"].Value);

                    return;
                }
            }
        }

        #endregion
    }

}
