/*
 * Maps the XML form names of replicated report pages to short form ids, and renumbers those names,
 * their group names and their tags when a page is copied to a new instance. A fixed, ordered table
 * built once in the static constructor drives the lookups. A name matches the first entry whose
 * XmlNameBase is a case-insensitive prefix of it, so an earlier entry shadows any later entry
 * whose base it prefixes. Instance numbers are the trailing digit run of a name. The Next methods
 * scan a pack for the highest instance already used and return one more, and the Change methods
 * and FixReplicatedTag rewrite names, groups and tags to a chosen instance.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using NORLETEC.Framework.FileSystem;

namespace NORLETEC.Framework.NorletecXml
{
    class NorletecXmlFormIdMap
    {
        #region NESTED TYPES

        /// <summary>
        /// One table row. The short constructor gives a redirector offset of 1 and no group prefix
        /// or tag segments, so ChangeFormGroupInstance and FixReplicatedTag leave such forms
        /// unchanged.
        /// </summary>
        private class MapEntry
        {
            public string NorletecFormId { get; private set; }
            public string XmlNameBase { get; private set; }
            public int RedirectorOffset { get; private set; }
            /// <summary>
            /// Prefix that ChangeFormGroupInstance renumbers in group names, such as EXTRA_1 to
            /// EXTRA_2; null means groups of this form are never renumbered.
            /// </summary>
            public string GroupReplicatedPrefix { get; private set; }
            /// <summary>
            /// Tag fragments that FixReplicatedTag searches for, in list order; the digit run after
            /// the first one found is the part that gets renumbered.
            /// </summary>
            public List<string> FixTagSegments { get; private set; }

            public MapEntry(string norletecFormId, string xmlNameBase)
                : this(norletecFormId, xmlNameBase, 1, null, null)
            {
            }

            public MapEntry(string norletecFormId, string xmlNameBase, int redirectorOffset, string groupReplicatedPrefix, List<string> fixTagSegments)
            {
                this.NorletecFormId = norletecFormId;
                this.XmlNameBase = xmlNameBase;
                this.RedirectorOffset = redirectorOffset;
                this.GroupReplicatedPrefix = groupReplicatedPrefix;
                this.FixTagSegments = fixTagSegments;
            }
        }

        #endregion

        #region PRIVATE PROPERTIES

        #region PRIVATE STATIC FIELD INITIALIZATION

        /// <summary>
        /// Set once by the static constructor and only read afterwards; its order decides which
        /// entry wins when several bases prefix a name.
        /// </summary>
        static readonly IList<MapEntry> _mapEntries;

        #endregion

        #endregion

        #region CONSTRUCTORS

        #region PRIVATE STATIC CONSTRUCTOR

        static NorletecXmlFormIdMap()
        {
            List<MapEntry> entries = new List<MapEntry>();

            // Add all your NORLETEC Xml to Sky Form name mappings
            entries.Add(new MapEntry("SUB3", "subjectphotopage"));
            // A base that ends in a digit also prefixes longer names: compsphotopage12 starts with
            // compsphotopage1 and so maps to CP13.
            entries.Add(new MapEntry("CP13", "compsphotopage1"));
            entries.Add(new MapEntry("CP23", "compsphotopage2"));
            entries.Add(new MapEntry("CP33", "compsphotopage3"));
            entries.Add(new MapEntry("CP43", "compsphotopage4"));
            entries.Add(new MapEntry("CP53", "compsphotopage5"));
            entries.Add(new MapEntry("LIST13", "listingphotopage1"));
            entries.Add(new MapEntry("LIST23", "listingphotopage2"));
            entries.Add(new MapEntry("LIST33", "listingphotopage3"));
            entries.Add(new MapEntry("LIST43", "listingphotopage4"));
            entries.Add(new MapEntry("LIST53", "listingphotopage5"));
            entries.Add(new MapEntry("OCP13", "originalcompsphotopage1"));
            entries.Add(new MapEntry("OCP23", "originalcompsphotopage2"));
            entries.Add(new MapEntry("OCP33", "originalcompsphotopage3"));
            entries.Add(new MapEntry("OCP43", "originalcompsphotopage4"));
            entries.Add(new MapEntry("OCP53", "originalcompsphotopage5"));
            entries.Add(new MapEntry("RENT13", "rentalphotopage1"));
            entries.Add(new MapEntry("RENT23", "rentalphotopage2"));
            entries.Add(new MapEntry("RENT33", "rentalphotopage3"));
            entries.Add(new MapEntry("RENT43", "rentalphotopage4"));
            entries.Add(new MapEntry("RENT53", "rentalphotopage5"));
            entries.Add(new MapEntry("INT3KLB", "INT3KLB"));
            entries.Add(new MapEntry("PHT1", "photo1page", 1, "EXTRA1_", null));
            entries.Add(new MapEntry("PHT2", "photo2page", 1, "EXTRA2_", null));
            entries.Add(new MapEntry("PHT2C", "photo2cpage"));
            // PHT3 renumbers page titles, photo titles and line tags, while PHT4, EMAP and EHMAP
            // renumber only page titles.
            entries.Add(new MapEntry("PHT3", "photopage", 1, "EXTRA_", new List<string>(new string[] { "PAGE_TITLE.", "PHOTO_TITLE.", "_LINE." })));
            entries.Add(new MapEntry("PHT4", "photo4page", 1, "EXTRA4_", new List<string>(new string[] { "PAGE_TITLE." })));
            entries.Add(new MapEntry("PHT6", "photo6page", 1, "EXTRA6_", null));
            entries.Add(new MapEntry("PHT12", "photo12page", 1, "P12_", null));
            entries.Add(new MapEntry("PHT15", "photo15page", 1, "P15_", null));
            entries.Add(new MapEntry("PHTSKY1", "phtsky1page"));
            entries.Add(new MapEntry("PHTSKY2", "phtsky2page"));
            entries.Add(new MapEntry("PHTSKY3", "phtsky3page"));
            entries.Add(new MapEntry("PHTSKY4", "phtsky4page"));
            entries.Add(new MapEntry("INT3BEDR", "int3bedr"));
            entries.Add(new MapEntry("INT3BATHR", "int3bathr"));
            entries.Add(new MapEntry("INT3AR", "int3ar"));
            entries.Add(new MapEntry("INT3BR", "int3br"));
            entries.Add(new MapEntry("INT6AR", "int6ar"));
            entries.Add(new MapEntry("INT6BR", "int6br"));
            entries.Add(new MapEntry("CDAIR", "CDAIR"));
            entries.Add(new MapEntry("DIR_11", "DIR_11"));
            // Map, image, scan and document pages use a redirector offset of 0, the same value
            // GetRedirectorOffset returns for unknown names.
            entries.Add(new MapEntry("ADIMAGE", "adimage", 0, null, null));
            entries.Add(new MapEntry("SCIMAGE", "scimage", 0, null, null));
            entries.Add(new MapEntry("AMAP", "aerialmappage", 0, null, null));
            entries.Add(new MapEntry("FMAP", "floodmappage", 0, null, null));
            entries.Add(new MapEntry("LMAP", "locationmappage", 0, null, null));
            entries.Add(new MapEntry("PMAP", "platmappage", 0, null, null));
            entries.Add(new MapEntry("EMAP", "extramappage", 0, null, new List<string>(new string[] { "PAGE_TITLE." })));
            entries.Add(new MapEntry("EMAP2", "extra2mappage", 0, null, null));
            entries.Add(new MapEntry("EHMAP", "extrahalfmappage", 0, null, new List<string>(new string[] { "PAGE_TITLE." })));
            entries.Add(new MapEntry("GRAPH4", "graph4page"));
            entries.Add(new MapEntry("GRAPH5", "graph5page"));
            entries.Add(new MapEntry("EIMAGE", "extraimagepage", 0, null, null));
            entries.Add(new MapEntry("EIMAGE2", "extraimage2page", 0, null, null));
            entries.Add(new MapEntry("ESCAN", "extrascanpage", 0, null, null));
            entries.Add(new MapEntry("EDOC", "extradocumentpage", 0, null, null));
            entries.Add(new MapEntry("ELIC", "extralicensepage", 0, null, null));
            entries.Add(new MapEntry("PC2", "PC2_"));
            entries.Add(new MapEntry("PC4", "PC4_"));
            entries.Add(new MapEntry("SKETCH", "floorplanpage1", 0, null, null));
            // Text pages renumber their PAGE_ groups but keep a redirector offset of 0.
            entries.Add(new MapEntry("TXT2R", "TXT2R", 0, "PAGE_", null));
            entries.Add(new MapEntry("TXT3R", "TXT3R", 0, "PAGE_", null));
            entries.Add(new MapEntry("TXT4R", "TXT4R", 0, "PAGE_", null));
            entries.Add(new MapEntry("TXT2CRL", "TXT2CRL", 0, "PAGE_", null));
            entries.Add(new MapEntry("TXT2CR", "TXT2CR", 0, "PAGE_", null));
            entries.Add(new MapEntry("TXTCARO1", "TXTCARO1", 0, "PAGE_", null));
            entries.Add(new MapEntry("BPOTXT", "BPOTXT", 0, "PAGE_", null));
            entries.Add(new MapEntry("2045LU", "2045LU", 0, "2045LU_", null));
            entries.Add(new MapEntry("2045OU", "2045OU", 0, "2045OU_", null));

            _mapEntries = entries;
        }

        #endregion

        #endregion

        #region PUBLIC METHODS

        /// <summary>
        /// Returns the id of the first matching entry, or the name in upper case when none matches:
        /// photo4page2 gives PHT4, and foo gives FOO. A null name throws at the StartsWith call.
        /// </summary>
        public static string GetNorletecFormId(string xmlFormName)
        {
            foreach (MapEntry mapEntry in _mapEntries)
            {
                if (xmlFormName.StartsWith(mapEntry.XmlNameBase, StringComparison.InvariantCultureIgnoreCase))
                    return mapEntry.NorletecFormId;
            }

            return xmlFormName.ToUpper();
        }

        /// <summary>
        /// Entries made with the short constructor give 1, and unknown names give 0.
        /// </summary>
        public static int GetRedirectorOffset(string xmlFormName)
        {
            foreach (MapEntry mapEntry in _mapEntries)
            {
                if (xmlFormName.StartsWith(mapEntry.XmlNameBase, StringComparison.InvariantCultureIgnoreCase))
                    return mapEntry.RedirectorOffset;
            }

            return 0;
        }

        /// <summary>
        /// Parses the trailing digit run. Names without one, empty names, and digit runs too large
        /// for int all give 1.
        /// </summary>
        public static int GetFormInstance(string xmlFormName)
        {
            if (string.IsNullOrEmpty(xmlFormName))
                return 1;

            if (Regex.IsMatch(xmlFormName, @"\d+$") == false)
                return 1;

            // The capture group keeps the digits in the split result: photopage12 splits into
            // photopage, 12 and an empty string, so parts[1] is 12.
            string[] parts = Regex.Split(xmlFormName, @"(\d+$)");

            int result = 1;
            // TryParse sets result to 0 when it fails, so it is reset to 1 here.
            if (1 < parts.Length && int.TryParse(parts[1], out result) == false)
                result = 1;

            return result;
        }

        /// <summary>
        /// Returns one more than the highest instance among pack entries whose first command
        /// argument starts with this name minus its trailing digits. With photopage2 and a pack
        /// holding photopage1 and photopage3, the result is 4; with no such entry, it is 1. A
        /// matching entry without trailing digits counts as instance 1.
        /// </summary>
        public static int GetNextReplicatedFormInstance(string xmlFormName, IPakEntryList pak)
        {
            if (string.IsNullOrEmpty(xmlFormName))
                return 1;

            if (Regex.IsMatch(xmlFormName, @"\d+$") == false)
                return 1;

            string[] parts = Regex.Split(xmlFormName, @"(\d+$)");

            string formName = parts[0];

            int maxInstance = 0;
            foreach (IPakEntry pakEntry in pak)
            {
                string existingFormName = pakEntry.GetCmdArgument(0);
                if (existingFormName.StartsWith(formName, StringComparison.CurrentCultureIgnoreCase))
                {
                    int instance = GetFormInstance(existingFormName);
                    if (instance > maxInstance)
                        maxInstance = instance;
                }
            }

            maxInstance++;

            return maxInstance;
        }

        /// <summary>
        /// Replaces the trailing number with formInstance, keeping the matching entry's base so
        /// that only digits after the base change: photopage2 with 5 gives photopage5, and
        /// compsphotopage12 with 3 gives compsphotopage13. A name equal to a base, or one without
        /// trailing digits, is returned as it is.
        /// </summary>
        public static string ChangeFormInstance(string xmlFormName, int formInstance)
        {
            if (string.IsNullOrEmpty(xmlFormName))
                return xmlFormName;

            if (Regex.IsMatch(xmlFormName, @"\d+$") == false)
                return xmlFormName;

            string[] parts = Regex.Split(xmlFormName, @"(\d+$)");

            string formName = parts[0];

            foreach (MapEntry mapEntry in _mapEntries)
            {
                if (xmlFormName.StartsWith(mapEntry.XmlNameBase, StringComparison.InvariantCultureIgnoreCase))
                {
                    if (xmlFormName.Equals(mapEntry.XmlNameBase, StringComparison.CurrentCultureIgnoreCase))
                        return xmlFormName;

                    // The base replaces the digit-stripped name because a base may itself end in
                    // digits that belong to the form rather than to the instance.
                    formName = mapEntry.XmlNameBase;
                    break;
                }
            }

            var result = xmlFormName;
            if (xmlFormName.Length > formName.Length)
                result = string.Format("{0}{1}", formName, formInstance);

            return result;
        }

        /// <summary>
        /// Returns the trailing number of the group name, so PAGE_3 gives 3. The form name only has
        /// to be non-empty and end in digits, and any failed check gives 1.
        /// </summary>
        public static int GetFormGroupInstance(string xmlFormName, string groupName)
        {
            if (string.IsNullOrEmpty(xmlFormName))
                return 1;

            if (string.IsNullOrEmpty(groupName))
                return 1;

            if (Regex.IsMatch(groupName, @"\d+$") == false)
                return 1;

            if (string.IsNullOrEmpty(xmlFormName))
                return 1;

            if (Regex.IsMatch(xmlFormName, @"\d+$") == false)
                return 1;

            string[] parts = Regex.Split(groupName, @"(\d+$)");

            int result = 1;
            if (1 < parts.Length && int.TryParse(parts[1], out result) == false)
                result = 1;

            return result;
        }

        /// <summary>
        /// The group name only gates the early returns. The count comes from form instances in the
        /// pack, as in GetNextReplicatedFormInstance, except that a form name without trailing
        /// digits is used whole as the prefix, since Split then returns it unchanged.
        /// </summary>
        public static int GetNextReplicatedFormGroupInstance(string xmlFormName, string groupName, IPakEntryList pak)
        {
            if (string.IsNullOrEmpty(xmlFormName))
                return 1;

            if (string.IsNullOrEmpty(groupName))
                return 1;

            if (Regex.IsMatch(groupName, @"\d+$") == false)
                return 1;

            string[] parts = Regex.Split(xmlFormName, @"(\d+$)");

            string formName = parts[0];

            int maxInstance = 0;
            foreach (IPakEntry pakEntry in pak)
            {
                string existingFormName = pakEntry.GetCmdArgument(0);
                if (existingFormName.StartsWith(formName, StringComparison.CurrentCultureIgnoreCase))
                {
                    int instance = GetFormInstance(existingFormName);
                    if (instance > maxInstance)
                        maxInstance = instance;
                }
            }

            maxInstance++;

            return maxInstance;
        }

        /// <summary>
        /// Renumbers the group's prefix-plus-number part to newInstance and returns the group name
        /// in upper case. The group name comes back as given when a check fails, the number already
        /// equals newInstance, or the matching form has no group prefix. Forms that match no entry
        /// use PAGE_. For example, form photopage2 with group EXTRA_1 and instance 2 gives EXTRA_2.
        /// </summary>
        public static string ChangeFormGroupInstance(string xmlFormName, string groupName, int newInstance)
        {
            if (string.IsNullOrEmpty(xmlFormName))
                return groupName;

            if (string.IsNullOrEmpty(groupName))
                return groupName;

            if (Regex.IsMatch(groupName, @"\d+$") == false)
                return groupName;

            string groupReplacedPrefix = "PAGE_";

            foreach (MapEntry mapEntry in _mapEntries)
            {
                if (xmlFormName.StartsWith(mapEntry.XmlNameBase, StringComparison.InvariantCultureIgnoreCase))
                {
                    if (string.IsNullOrEmpty(mapEntry.GroupReplicatedPrefix))
                        return groupName;

                    groupReplacedPrefix = mapEntry.GroupReplicatedPrefix;
                    break;
                }
            }

            // Skips the prefix length and takes the first digit run after it. The prefix text
            // itself is not checked; a name no longer than the prefix has no number.
            string groupNumberString = Regex.Match(groupName.Substring(Math.Min(groupReplacedPrefix.Length, groupName.Length)), @"\d+").Value;

            if (groupNumberString == newInstance.ToString())
                return groupName;

            string oldGroupName = string.Format("{0}{1}", groupReplacedPrefix, groupNumberString);
            string newGroupName = string.Format("{0}{1}", groupReplacedPrefix, newInstance);

            // Replace is case-sensitive, so the upper-cased name matches only because every prefix
            // in the table is upper case. A number with leading zeros is rewritten too: EXTRA_01
            // with instance 1 becomes EXTRA_1.
            string result = groupName.ToUpper().Replace(oldGroupName, newGroupName);

            return result;
        }

        /// <summary>
        /// Renumbers the first listed segment found in a tag, so the tag follows its page to a new
        /// instance. Only one segment is rewritten per call. Empty tags, tags of forms without
        /// segments, and tags whose segment has no number come back unchanged.
        /// </summary>
        public static string FixReplicatedTag(string xmlFormName, string tagName, int newInstance)
        {
            if (string.IsNullOrEmpty(tagName))
                return tagName;

            foreach (MapEntry mapEntry in _mapEntries)
            {
                if (xmlFormName.StartsWith(mapEntry.XmlNameBase, StringComparison.InvariantCultureIgnoreCase))
                {
                    if (mapEntry.FixTagSegments == null)
                        return tagName;

                    foreach (string segment in mapEntry.FixTagSegments)
                    {
                        int segmentIndex = tagName.IndexOf(segment, StringComparison.InvariantCultureIgnoreCase);
                        if (-1 < segmentIndex)
                        {
                            int tagInstance = 0;
                            // The line number is the first digit run after the segment.
                            if (int.TryParse(Regex.Match(tagName.Substring(segmentIndex + segment.Length), @"\d+").Value, out tagInstance) == false)
                                return tagName;

                            // Folds the tag's number into a line from 1 to 3 within its block of
                            // three: 5 gives 2, and 7 gives 1.
                            int tagByteLine = ((tagInstance - 1) % 3) + 1;

                            int tagNewInstance = tagByteLine;
                            // Instances 2 and 3 move the line into the second or third block of
                            // three; any other instance keeps it in 1 to 3. For example,
                            // PHOTO_TITLE.5 with instance 3 becomes PHOTO_TITLE.8.
                            if (2 == newInstance || 3 == newInstance)
                                tagNewInstance = ((newInstance - 1) * 3) + tagByteLine;

                            // Page titles carry the instance itself instead of a line, and are set
                            // back to 1 for instances above 3.
                            if (string.Equals(segment, "PAGE_TITLE.", StringComparison.InvariantCultureIgnoreCase))
                                tagNewInstance = 3 < newInstance ? 1 : newInstance;

                            if (tagNewInstance == tagInstance)
                                return tagName;

                            // Replace is case-sensitive and writes the number without leading
                            // zeros, so the tag changes only where the segment appears in its
                            // listed case followed by the number in that form.
                            string tagWithNewInstance = tagName.Replace(string.Format("{0}{1}", segment, tagInstance), string.Format("{0}{1}", segment, tagNewInstance));

                            return tagWithNewInstance;
                        }

                    }
                }
            }

            return tagName;
        }

        #endregion
    }
}
