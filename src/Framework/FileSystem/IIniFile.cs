namespace NORLETEC.Framework.FileSystem {
    /// <summary>
    /// Implement to handle Files that function as inifiles with sections
    /// </summary>
    public interface IIniFile {
        /// <summary>
        /// Determine if the file has been changed.
        /// </summary>
        bool Dirty {
            // True after a write or erase that has not yet been saved.
            get;
        }

        /// <summary>
        /// Open Method 
        /// </summary>
        void Open(ICompoundFile rapidFile, string iniFilename);

        /// <summary>
        /// Save an ini compoundstream file
        /// </summary>
        void Save();
        /// <summary>
        /// Returns all the Sections in an Ini File
        /// </summary>
        /// <returns>A collection of all the sections in the Ini file</returns>
        string[] GetSections();

        /// <summary>
        /// Gets an array of all the keys for the specified ini section
        /// </summary>
        /// <param name="wizardIni">The Ini file to examine</param>
        /// <param name="sectionName">The Section name in the Ini file to return Keys</param>
        /// <returns>A collection of Keys defined in the specified section</returns>
        string[] GetKeys(IIniFile wizardIni, string sectionName);

        /// <summary>
        /// Gets the stored string value for the specified Section and Key in an ini file
        /// </summary>
        /// <param name="sectionName">The Section name in the Ini file to Search</param>
        /// <param name="key">The Key Name of the sectionname to return value</param>
        /// <param name="defaultValue">Initial value, which also specifies type to return. </param>
        string GetValue(string sectionName, string key, string defaultValue);

        /// <summary>
        /// Gets the stored int value for the specified Section and Key in an ini file
        /// </summary>
        /// <param name="sectionName">The Section name in the Ini file to Search</param>
        /// <param name="key">The Key Name of the sectionname to return value</param>
        /// <param name="defaultValue">Initial value, which also specifies type to return. </param>
        int GetValue(string sectionName, string key, int defaultValue);

        /// <summary>
        /// Gets the stored bool value for the specified Section and Key in an ini file
        /// </summary>
        /// <param name="sectionName">The Section name in the Ini file to Search</param>
        /// <param name="key">The Key Name of the sectionname to return value</param>
        /// <param name="defaultValue">Initial value, which also specifies type to return. </param>
        bool GetValue(string sectionName, string key, bool defaultValue);

        /// <summary>
        /// Writes a key to an ini file or updates it if it exists. If section doesn't exist, it will be created.
        /// </summary>
        /// <param name="sectionName">The Section name in the Ini file</param>
        /// <param name="key">The Key Name of the sectionname to return value</param>
        /// <param name="value">String Value </param>
        void WriteValue(string sectionName, string key, string value);

        /// <summary>
        /// Writes a key to an ini file or updates it if it exists. If section doesn't exist, it will be created.
        /// </summary>
        /// <param name="sectionName">The Section name in the Ini file</param>
        /// <param name="key">The Key Name of the sectionname to return value</param>
        /// <param name="value">int Value </param>
        void WriteValue(string sectionName, string key, int value);

        /// <summary>
        /// Writes a key to an ini file or updates it if it exists. If section doesn't exist, it will be created.
        /// </summary>
        /// <param name="sectionName">The Section name in the Ini file</param>
        /// <param name="key">The Key Name of the sectionname to return value</param>
        /// <param name="value">Bool Value </param>
        void WriteValue(string sectionName, string key, bool value);

        /// <summary>
        /// Delete entire section and contents
        /// </summary>
        /// <param name="sectionName">The Section name in the Ini file to delete</param>
        void EraseSection(string sectionName);

        /// <summary>
        /// Delete one Entry
        /// </summary>
        /// <param name="sectionName">The Section name that the key is being deleted from</param>
        void EraseEntry(string sectionName);
    }
}
