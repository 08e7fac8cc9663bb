namespace NORLETEC.Framework.FileSystem
{
    /// <summary>
    /// Pre-fill settings stored in the configuration file inside the report's compound file.
    /// </summary>
    class PrePopIniFile : IniFile, IPrePopIniFile
    {
        public const string IniFileName = @"\CONFIGURATION\PREPOP.INI"; 

        public PrePopIniFile(ICompoundFile rapidFile) : base(rapidFile, IniFileName) { }

        public const string PrePopSection = "PrePop";

        /// <summary>
        ///  Insert a PrePop value into the PrePop.ini file.  If the value already exists the it be replaced.
        /// </summary>
        /// <param name="prePopValue">PrePop value.</param>
        /// <param name="iterateFolder">Flag for iterating folder.</param>
        /// <param name="iterateSubFolders">Flag for iterating sub folders.</param>

        public void InsertPrePop(string prePopValue, bool iterateFolder, bool iterateSubFolders)
        {
            InsertPrePop(prePopValue, iterateFolder, iterateSubFolders, true, false);
        }

        /// <summary>
        /// Each value gets a numbered key (1, 2, 3, ...) in the PrePop section, and its flags go in
        /// a section named after the value itself.
        /// </summary>
        public void InsertPrePop(string prePopValue, bool iterateFolder, bool iterateSubFolders, bool enabled, bool doAlways)
        {
            string occurrenceIndex = string.Empty;
            int subIndex = 1;
            // Scans keys from 1 upward until it finds an empty slot or the same value ignoring
            // case. With keys 1 and 2 filled and the value absent, it writes key 3; if key 2
            // already holds the value, key 2 is overwritten in place.
            while (true)
            {
                // Check to see if the prepop value exists.
                string rapidFilePath = this.GetValue(PrePopSection, subIndex.ToString());
                // This relies on GetValue returning an empty string, not null, for a missing key;
                // otherwise the loop would never stop.
                if (rapidFilePath.Length == 0 || string.Compare(prePopValue, rapidFilePath, true) == 0)
                {
                    occurrenceIndex = subIndex.ToString();
                    break;
                }
                subIndex++;
            }
            // Flags are stored as "1" or "0".
            string lIterateFolder = (iterateFolder) ? "1" : "0";
            string lIterateSubFolders = (iterateSubFolders) ? "1" : "0";
            string lEnabled = (enabled) ? "1" : "0";
            string lDoAlways = (doAlways) ? "1" : "0";

            // Write the new/updated field/value pairs.
            WriteValue(PrePopSection, occurrenceIndex, prePopValue);
            WriteValue(prePopValue, "IterateFolder", lIterateFolder);
            WriteValue(prePopValue, "IterateSubFolders", lIterateSubFolders);
            WriteValue(prePopValue, "Enabled", lEnabled);
            WriteValue(prePopValue, "DoAlways", lDoAlways);
        }
    }
}
