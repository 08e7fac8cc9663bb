// reSharper disable UnusedMember.Global
namespace NORLETEC.Framework.FileSystem
{
    using System;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Runtime.Serialization;
    using NORLETEC.Framework.InteropServices;
    using NORLETEC.Framework.Tags;
    using NORLETEC.Framework.Forms.Sky;

    /// <summary>
    /// Represents an NORLETEC Review Master Compound file.
    /// </summary>
    public class ReportFile : CompoundFile, IReportFile
    {
        /// <summary>
        /// SaveFontInfo writes to this one stream and BuildFontInfo reads from it.
        /// </summary>
        private const string _ReportFontInfoStreamPath = "\\CONFIGURATION\\FONTDATA";

        private AnalysisInfo _AnalysisInfo;

        private ChecklistInfo _ChecklistInfo;

        private IFontInfo _fontInfo;

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportFile"/> class.
        /// </summary>
        public ReportFile()
            : base()
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportFile"/> class.
        /// </summary>
        /// <param name="filename">The <c>filename.</c></param>
        public ReportFile(string filename)
            : base(filename)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportFile"/> class.
        /// </summary>
        /// <param name="filename">The <c>filename.</c></param>
        /// <param name="mode">The open mode.</param>
        public ReportFile(string filename, LegacyOpenFlags mode)
            : base(filename, mode)
        { }

        /// <summary>
        /// Gets the configuration ini file.
        /// </summary>
        public IConfigIniFile DefaultConfigIniFile
        {
            get
            {
                IConfigIniFile returnValue = null;

                // if we pulled if from the cache..
                if (this.IniDictHasFile("\\CONFIGURATION\\CONFIG.INI"))
                {
                    // The cache is keyed by storage path. If an object of another type sat under
                    // this key, the as-cast would give null instead of throwing.
                    returnValue = this.GetIniInDict("\\CONFIGURATION\\CONFIG.INI") as IConfigIniFile;
                }
                else
                {
                    // The first access creates the INI object and registers it, so later accesses
                    // return this same instance.
                    IConfigIniFile configIni = new ConfigIniFile(this);
                    this.AddToIniDict("\\CONFIGURATION\\CONFIG.INI", configIni);
                    returnValue = configIni;
                }

                return returnValue;
            }
        }

        /// <summary>
        /// Gets the file's options-INI file.
        /// </summary>
        public IOptionsIniFile OptionsIniFile
        {
            get
            {
                IOptionsIniFile returnValue = null;

                if (this.IniDictHasFile("\\CONFIGURATION\\OPTIONS.INI"))
                {
                    // The cache is keyed by storage path. If an object of another type sat under
                    // this key, the as-cast would give null.
                    returnValue = this.GetIniInDict("\\CONFIGURATION\\OPTIONS.INI") as IOptionsIniFile;
                }
                else
                {
                    IOptionsIniFile optionsIni = new OptionsIniFile(this);
                    this.AddToIniDict("\\CONFIGURATION\\OPTIONS.INI", optionsIni);
                    returnValue = optionsIni;
                }

                return returnValue;
            }
        }

        /// <summary>
        /// Gets the file's prepop-INI file.
        /// </summary>
        public IPrePopIniFile PrePopIniFile
        {
            get
            {
                IPrePopIniFile returnValue = null;
                // Same caching as the other INI properties: created once, then returned from the
                // dictionary.
                if (this.IniDictHasFile("\\CONFIGURATION\\PREPOP.INI"))
                {
                    returnValue = this.GetIniInDict("\\CONFIGURATION\\PREPOP.INI") as IPrePopIniFile;
                }
                else
                {
                    IPrePopIniFile prepopIni = new PrePopIniFile(this);
                    this.AddToIniDict("\\CONFIGURATION\\PREPOP.INI", prepopIni);
                    returnValue = prepopIni;
                }

                return returnValue;
            }
        }

        /// <summary>
        /// Gets the alternate text INI file.
        /// </summary>
        public IIniFile AlternateTextIni
        {
            get
            {
                IniFile returnValue = null;

                // AnalysisInfo builds a new object on each access, so the path is looked up as
                // many as three times here. The cache entry is keyed by that path.
                if (this.IniDictHasFile(this.AnalysisInfo.AlternateTextIniPath))
                {
                    returnValue = this.GetIniInDict(this.AnalysisInfo.AlternateTextIniPath);
                }
                else
                {
                    returnValue = new IniFile(this, this.AnalysisInfo.AlternateTextIniPath);
                    this.AddToIniDict(this.AnalysisInfo.AlternateTextIniPath, returnValue);
                }

                return returnValue;
            }
        }

        /// <summary>
        /// Gets information about the report file's analysis.
        /// </summary>
        public IAnalysisInfo AnalysisInfo
        {
            get
            {
                // A new AnalysisInfo is built on every access, and the field keeps only the latest
                // one. Instances already handed out are not refreshed by later reads.
                this._AnalysisInfo = new AnalysisInfo(this);
                return this._AnalysisInfo;
            }
        }

        /// <summary>
        /// Gets the checklist info.
        /// </summary>
        public IChecklistInfo ChecklistInfo
        {
            get
            {
                // A new ChecklistInfo is built on every access, and the field keeps only the
                // latest one.
                this._ChecklistInfo = new ChecklistInfo(this);
                return this._ChecklistInfo;
            }
        }

        /// <summary>
        /// Gets the font info.
        /// </summary>
        public IFontInfo FontInfo
        {
            get
            {
                // Fonts are loaded from the file only on first access. Later changes to the font
                // stream made through other calls are not picked up by this instance.
                this.BuildFontInfo();
                return this._fontInfo;
            }
        }
        #region Public Methods
        /// <summary>
        /// Normalizes the data tag.
        /// </summary>
        /// <param name="fullTagName">The fully-qualified tag name.</param>
        /// <returns>Returns the normalized tag name.</returns>
        public string NormalizeDataTagName(string fullTagName)
        {
            if (string.IsNullOrEmpty(fullTagName))
            {
                throw new ArgumentException();
            }

            // Names with no backslash come back unchanged, case included. Only names with a path
            // go through TagNameDescriptor and get uppercased.
            if (-1 == fullTagName.IndexOf('\\'))
            {
                // if no '\' is provided just return the tag name
                return fullTagName;
            }

            TagNameDescriptor descriptor = new TagNameDescriptor(fullTagName);

            return descriptor.FullTagDataPath.ToUpper();
        }

        /// <summary>
        /// Normalizes the RM result tag name.
        /// </summary>
        /// <param name="fullTagName">The fully-qualified tag name.</param>
        /// <returns>Returns the normalized tag name.</returns>
        public string NormalizeRMResultTagName(string fullTagName)
        {
            // The description is read from CONFIG.INI on every call, through the cached config INI
            // object.
            return this.NormalizeRMResultTagName(fullTagName, this.DefaultConfigIniFile.LastRuleFileDescription);
        }

        /// <summary>
        /// Normalizes the RM result tag name.
        /// </summary>
        /// <param name="fullTagName">The fully-qualified tag name.</param>
        /// <param name="ruleFileDescription">The rule file description.</param>
        /// <returns>Returns the normalized tag name.</returns>
        public string NormalizeRMResultTagName(string fullTagName, string ruleFileDescription)
        {
            if (string.IsNullOrEmpty(fullTagName))
            {
                throw new ArgumentException();
            }

            // An input without a backslash keeps its original case when it reaches the tag-type
            // checks.
            string returnValue = this.NormalizeDataTagName(fullTagName);

            if (TagNameDescriptor.IsDataTag(returnValue))
            {
                // Replace removes every occurrence of \DATA\, not only a leading one.
                returnValue = returnValue.Replace("\\DATA\\", string.Empty);
            }
            else if (TagNameDescriptor.IsOrderTag(returnValue))
            {
                // Drops only the first character of the normalized name.
                returnValue = returnValue.Substring(1);
            }

            // For a data tag normalized to \DATA\FOO and description R1 this gives
            // \ANALYSIS\R1\ERRORS2\FOO. A null description formats as an empty segment, giving
            // \ANALYSIS\\ERRORS2\FOO.
            returnValue = string.Format("\\ANALYSIS\\{0}\\ERRORS2\\{1}", ruleFileDescription, returnValue);

            return returnValue;
        }

        /// <summary>
        /// Normalizes the cl result tag name.
        /// </summary>
        /// <param name="fullTagName">The fully-qualified tag name.</param>
        /// <returns>Returns the normalized tag name.</returns>
        public string NormalizeClResultTagName(string fullTagName)
        {
            // The checklist description is read from CONFIG.INI on every call.
            return this.NormalizeClResultTagName(fullTagName, this.DefaultConfigIniFile.LastChecklistFileDescription);
        }

        /// <summary>
        /// Normalizes the cl result tag name.
        /// </summary>
        /// <param name="fullTagName">The fully-qualified tag name.</param>
        /// <param name="ruleFileDescription">The rule file description.</param>
        /// <returns>Returns the normalized tag name.</returns>
        public string NormalizeClResultTagName(string fullTagName, string ruleFileDescription)
        {
            if (string.IsNullOrEmpty(fullTagName))
            {
                throw new ArgumentException();
            }

            string returnValue = this.NormalizeDataTagName(fullTagName);

            if (TagNameDescriptor.IsDataTag(returnValue))
            {
                returnValue = returnValue.Replace("\\DATA\\", string.Empty);
            }
            else if (TagNameDescriptor.IsOrderTag(returnValue))
            {
                returnValue = returnValue.Substring(1);
            }

            // Same rules as the rule-file result name, but under
            // \CHECKLIST\{description}\ANALYSIS\.
            returnValue = string.Format("\\CHECKLIST\\{0}\\ANALYSIS\\{1}", ruleFileDescription, returnValue);

            return returnValue;
        }

        /// <summary>
        /// Determines whether the specified tag name has tag.
        /// </summary>
        /// <param name="tagName">Name of the tag.</param>
        /// <returns>whether the specified tag name has tag.</returns>
        public bool HasTag(string tagName)
        {
            return this.HasTag(tagName, true);
        }

        /// <summary>
        /// Determines whether the specified tag name has tag.
        /// </summary>
        /// <param name="tagName">Name of the tag.</param>
        /// <param name="preserveCWD">The flag to preserve the cwd</param>
        /// <returns>whether the specified tag name has tag.</returns>
        public bool HasTag(string tagName, bool preserveCWD)
        {
            if (null == this.RapidFileClass)
            {
                throw new NORLETECCompoundFileException(HResults.E_InvalidRapidFileObject);
            }

            if (0 == this.FileHandle)
            {
                throw new NORLETECCompoundFileException(HResults.E_InvalidFileHandle);
            }

            if (string.IsNullOrEmpty(tagName))
            {
                throw new ArgumentException();
            }

            // This stays empty unless a directory change is about to happen, so the finally block
            // changes back only when CWD was saved. With preserveCWD false, the working directory
            // stays at the tag's parent storage after the call. A saved CWD that is itself empty
            // is not restored.
            string oldCWD = string.Empty;

            try
            {
                tagName = this.NormalizeDataTagName(tagName);
                // For a normalized name like \DATA\FOO, the storage \DATA becomes current and FOO
                // is searched there. A name without a backslash is searched in whatever directory
                // is current.
                int idx = tagName.LastIndexOf('\\');

                if (-1 != idx)
                {
                    if (preserveCWD)
                    {
                        oldCWD = this.CWD;
                    }

                    string path = tagName.Substring(0, idx);
                    tagName = tagName.Substring(idx + 1);

                    this.ChDir(path);
                }

                // Any non-empty match from the file search counts as present.
                return 0 != this.FindFirst(tagName, FindFirstFlags.File).Length;
            }
            finally
            {
                if (0 != oldCWD.Length)
                {
                    this.ChDir(oldCWD);
                }
            }
        }

        /// <summary>
        /// Extracts tag name desctiptor from any type of tag name container.
        /// </summary>
        /// <param name="tagIndicator">Tag indicator.</param>
        /// <returns>Tag name descriptor.</returns>
        internal static ITagNameDescriptor TagIndicator2TagNameInfo(object tagIndicator)
        {
            ITagNameDescriptor tagInfo = null;

            // Anything other than a string or ITagNameDescriptor gives null. The public callers
            // reject other types before calling this.
            if (tagIndicator is string)
            {
                tagInfo = new TagNameDescriptor(tagIndicator as string);
            }
            else if (tagIndicator is ITagNameDescriptor)
            {
                tagInfo = tagIndicator as ITagNameDescriptor;
            }

            return tagInfo;
        }

        /// <summary>
        /// Reads the data associsted with the specified tag name from the report file.
        /// </summary>
        /// <param name="tagIndicator">The tag name indicator.</param>
        /// <returns>The tag data.</returns>
        public string ReadTagData(object tagIndicator)
        {
            if (null == this.RapidFileClass)
            {
                throw new NORLETECCompoundFileException(HResults.E_InvalidRapidFileObject);
            }

            if (0 == this.FileHandle)
            {
                throw new NORLETECCompoundFileException(HResults.E_InvalidFileHandle);
            }

            if (null == tagIndicator)
            {
                throw new ArgumentNullException();
            }

            if (!(tagIndicator is string || tagIndicator is ITagNameDescriptor))
            {
                throw new ArgumentException();
            }

            ITagNameDescriptor tagInfo = TagIndicator2TagNameInfo(tagIndicator);

            // fire any listeners
            this.FireStreamReadEvent(tagInfo.FullTagDataPath);

            return this.RapidFileClass.ReadTag(this.FileHandle, tagInfo.FullTagDataPath);
        }

        /// <summary>
        /// Writes the tag data.
        /// </summary>
        /// <param name="tagIndicator">Tag Indicator.</param>
        /// <param name="tagData">The tag data.</param>
        /// <param name="fieldFlags">The field flags.</param>
        /// <param name="fieldFormat">The field format.</param>
        public void WriteTagData(object tagIndicator, string tagData, FieldFlags fieldFlags, FieldFormat fieldFormat)
        {
            // Passes font index 0 and precision 0.
            this.WriteTagData(tagIndicator, tagData, fieldFlags, fieldFormat, 0, 0);
        }

        /// <summary>
        /// Writes the tag data.
        /// </summary>
        /// <param name="tagIndicator">Tag Indicator.</param>
        /// <param name="tagData">The tag data.</param>
        /// <param name="fieldFlags">The field flags.</param>
        /// <param name="fieldFormat">The field format.</param>
        public void WriteTagData(object tagIndicator, string tagData, FieldFlags fieldFlags, FieldFormat fieldFormat, short decimalPrecision)
        {
            // Passes font index 0.
            this.WriteTagData(tagIndicator, tagData, fieldFlags, fieldFormat, 0, decimalPrecision);
        }

        /// <summary>
        /// Writes the tag data.
        /// </summary>
        /// <param name="tagIndicator">Tag Indicator.</param>
        /// <param name="tagData">The tag data.</param>
        /// <param name="fieldFlags">The field flags.</param>
        /// <param name="fieldFormat">The field format.</param>
        public void WriteTagData(object tagIndicator, string tagData, FieldFlags fieldFlags, FieldFormat fieldFormat, byte fontIndex, short decimalPrecision)
        {
            if (null == this.RapidFileClass)
            {
                throw new NORLETECCompoundFileException(HResults.E_InvalidRapidFileObject);
            }

            if (0 == this.FileHandle)
            {
                throw new NORLETECCompoundFileException(HResults.E_InvalidFileHandle);
            }

            if (null == tagIndicator)
            {
                throw new ArgumentNullException();
            }

            if (!(tagIndicator is string || tagIndicator is ITagNameDescriptor))
            {
                throw new ArgumentException();
            }

            // tagData may be empty but not null.
            if (null == tagData)
            {
                throw new ArgumentException();
            }

            ITagNameDescriptor tagInfo = TagIndicator2TagNameInfo(tagIndicator);

            // Flags and format are split into 16-bit halves for WriteTagEx. For flags 0x00030004
            // the low half is 4 and the high half is 3.
            short flagsLow = (short)(int)fieldFlags;
            short flagsHigh = (short)(((int)fieldFlags & 0xffff0000) >> 16);
            // The precision is OR'ed into the format's low half. Format 0x00010200 with precision
            // 2 sends 0x0202 low and 0x0001 high. Precision bits that overlap format bits merge
            // with them.
            short formatLow = (short)((short)(int)fieldFormat | decimalPrecision);
            short formatHigh = (short)(((int)fieldFormat & 0xffff0000) >> 16);

            this.RapidFileClass.WriteTagEx(
                this.FileHandle,
                tagInfo.FullTagDataPath,
                flagsLow,
                formatLow,
                fontIndex, 
                flagsHigh,
                formatHigh,
                tagData);
        }

        /// <summary>
        /// Writes the tag data.
        /// </summary>
        /// <param name="tagIndicator">Tag Indicator.</param>
        /// <param name="tagData">The tag data.</param>
        public void WriteTagData(object tagIndicator, string tagData)
        {
            if (null == this.RapidFileClass)
            {
                throw new NORLETECCompoundFileException(HResults.E_InvalidRapidFileObject);
            }

            if (0 == this.FileHandle)
            {
                throw new NORLETECCompoundFileException(HResults.E_InvalidFileHandle);
            }

            if (null == tagIndicator)
            {
                throw new ArgumentNullException();
            }

            if (!(tagIndicator is string || tagIndicator is ITagNameDescriptor))
            {
                throw new ArgumentException();
            }

            if (null == tagData)
            {
                throw new ArgumentException();
            }

            ITagNameDescriptor tagInfo = TagIndicator2TagNameInfo(tagIndicator);

            // Here the write event is raised after the write.
            this.RapidFileClass.WriteTag(this.FileHandle, tagInfo.FullTagDataPath, tagData);

            // fire any listeners
            this.FireStreamWriteEvent(tagInfo.FullTagDataPath);
        }

        /// <summary>
        /// Reads the tag info.
        /// </summary>
        /// <param name="tagIndicator">Tag Indicator.</param>
        /// <param name="options">Options that dictate which aspects of the tag information to read.</param>
        /// <returns><c>ITagInfo</c> object.</returns>
        [Obsolete("This overload potentially returns zero'd Flags and/or Formatting if the report file has them set to zero. The overload that takes a FieldEle is preferred.")]
        public ITagInfo ReadTagInfo(object tagIndicator, TagOptions options)
        {
            if (null == this.RapidFileClass)
            {
                throw new NORLETECCompoundFileException(HResults.E_InvalidRapidFileObject);
            }

            if (0 == this.FileHandle)
            {
                throw new NORLETECCompoundFileException(HResults.E_InvalidFileHandle);
            }

            if (null == tagIndicator)
            {
                throw new ArgumentNullException();
            }

            if (!(tagIndicator is string || tagIndicator is ITagNameDescriptor))
            {
                throw new ArgumentException();
            }

            ITagNameDescriptor tagInfo = TagIndicator2TagNameInfo(tagIndicator);
            ITagInfo returnValue = new TagInfo();

            // do they want the data stream?
            if ((TagOptions.TagStream == (options & TagOptions.TagStream)) ||
                (TagOptions.RedirectedData == (options & TagOptions.RedirectedData)))
            {
                returnValue.DataStream = this.ReadStream(tagInfo.FullTagDataPath);
            }

            // do they want the addendum?
            if (TagOptions.AddendumData == (options & TagOptions.AddendumData))
            {
                string addendumPath = tagInfo.FullTagAddenumPath;
                // AddendumData is set only when the descriptor has an addendum path and the stream
                // comes back with raw data. Otherwise it stays at its default.
                if (!string.IsNullOrEmpty(addendumPath))
                {
                    ICompoundStream addendumStream = this.ReadStream(addendumPath);

                    if (addendumStream != null && addendumStream.RawData != null)
                    {
                        returnValue.AddendumData = new AddendumData(addendumStream.RawData);
                    }
                }
            }

            // do they want the rm results?
            if (TagOptions.ReviewMasterResult == (options & TagOptions.ReviewMasterResult))
            {
                returnValue.RMResultList = RMResultReader.BuildRmResultList(this, tagInfo);
            }

            // do they want redirected data?
            if (TagOptions.RedirectedData == (options & TagOptions.RedirectedData))
            {
                // This runs last and is handed the partly built result, so it must stay after
                // DataStream is assigned above.
                returnValue.RedirectedData = RedirectedData.Read(this, returnValue);
            }

            return returnValue;
        }

        /// <summary>
        /// Reads the tag info.
        /// </summary>
        /// <param name="field">The field.</param>
        /// <param name="options">Options that dictate which aspects of the tag information to read.</param>
        /// <returns><c>ITagInfo</c> object.</returns>
        public ITagInfo ReadTagInfo(FieldEle field, TagOptions options)
        {
            return this.ReadTagInfo(field, options, true);
        }

        /// <summary>
        /// Reads the tag info.
        /// </summary>
        /// <param name="field">The field.</param>
        /// <param name="options">Options that dictate which aspects of the tag information to read.</param>
        /// <returns><c>ITagInfo</c> object.</returns>
        public ITagInfo ReadTagInfo(FieldEle field, TagOptions options, bool allowFlagsFormatting)
        {
            // The name is read through the overload that can return zeroed flags and format, and
            // the checks below fill those in from the field.
            ITagInfo tagInfo = this.ReadTagInfo(field.TagName, options);

            // there are some situations in which the report file (e.g. PolyREPGenerator) will
            // not place the flags and formatting in the report file, so we get it from the rule file.
            if ((tagInfo.DataStream.Flags == 0) && (field != null) && (tagInfo.DataStream.RawData != null))
            {
                // allow the developer to disable (for our own debug reasons) 
                // Flags and Formatting will be zero if they do not exist in the report file
                if (allowFlagsFormatting)
                {
                    ushort flagsLow = (ushort)(int)field.Flags;
                    ushort flagsHigh = (ushort)(((int)field.Flags & 0xffff0000) >> 16);

                    tagInfo.DataStream.Flags = flagsLow;
                    tagInfo.DataStream.FlagsEx = flagsHigh;
                }
            }

            // see explanation for Flags.
            if ((tagInfo.DataStream.Format == 0) && (field != null) && (tagInfo.DataStream.RawData != null))
            {
                // allow the developer to disable (for our own debug reasons) 
                // Flags and Formatting will be zero if they do not exist in the report file
                if (allowFlagsFormatting)
                {
                    ushort formatLow = (ushort)(int)field.Format;
                    ushort formatHigh = (ushort)(((int)field.Format & 0xffff0000) >> 16);

                    tagInfo.DataStream.Format = formatLow;
                    tagInfo.DataStream.FormatEx = formatHigh;
                }
            }

            // Redirected data is read here whether or not the options asked for it, unless the
            // first read already set it.
            if (tagInfo.RedirectedData == null)
            {
                tagInfo.RedirectedData = RedirectedData.Read(this, tagInfo);
            }

            return tagInfo;
        }

        /// <summary>
        /// Writes the tag info.
        /// </summary>
        /// <param name="tagIndicator">Tag name indicator.</param>
        /// <param name="tagInfo">The tag information.</param>
        /// <param name="options">The options that dictate what aspects to write.</param>
        public void WriteTagInfo(object tagIndicator, ITagInfo tagInfo, TagOptions options)
        {
            if (null == this.RapidFileClass)
            {
                throw new NORLETECCompoundFileException(HResults.E_InvalidRapidFileObject);
            }

            if (0 == this.FileHandle)
            {
                throw new NORLETECCompoundFileException(HResults.E_InvalidFileHandle);
            }

            if (null == tagIndicator)
            {
                throw new ArgumentNullException();
            }

            if (!(tagIndicator is string || tagIndicator is TagNameDescriptor))
            {
                throw new ArgumentException();
            }

            ITagNameDescriptor tagNameDescriptor = TagIndicator2TagNameInfo(tagIndicator);

            if ((TagOptions.TagStream == (options & TagOptions.TagStream))
                && (null != tagInfo.DataStream))
            {
                // A name already set on the stream wins over the tag's path, so the stream is
                // written wherever that name points.
                if (string.IsNullOrEmpty(tagInfo.DataStream.Name))
                {
                    tagInfo.DataStream.Name = tagNameDescriptor.FullTagDataPath;
                }

                this.WriteStream(tagInfo.DataStream);
            }

            if (TagOptions.AddendumData == (options & TagOptions.AddendumData))
            {
                if (null != tagInfo.AddendumData)
                {
                    // the name here is a tiny bit different from all other caller's because
                    // the ITagInfo AddendumData object appended characters at the end of stream data.
                    // Therefore we keep the RawData separate and re-establish the stream name here.
                    NORLETECCompoundStream newStream = new NORLETECCompoundStream();
                    newStream.Name = tagNameDescriptor.FullTagAddenumPath;
                    newStream.RawData = tagInfo.AddendumData.RawData;
                    this.WriteStream(newStream);
                }
            }

            // These checks run after the data and addendum writes, so a throw here leaves those
            // writes in the file. A null RMResultList or RedirectedData is skipped without error.
            if (TagOptions.ReviewMasterResult == (options & TagOptions.ReviewMasterResult))
            {
                if (null != tagInfo.RMResultList)
                {
	                throw new NotSupportedException("Writing Review Master Results via WriteTagInfo is no longer supported.");
                }
            }

            if (TagOptions.RedirectedData == (options & TagOptions.RedirectedData))
            {
                if (null != tagInfo.RedirectedData)
                {
                    throw new NotImplementedException("writing redirected data not supported.");
                }
            }
        }
        #endregion

        #region INI File
        /// <summary>
        /// Gets the value (integer) of the specified ini entry.
        /// </summary>
        /// <param name="section">The ini file section name.</param>
        /// <param name="entry">The entry name.</param>
        /// <param name="defaultVal">The default value.</param>
        /// <param name="iniFile">The name of the ini file.</param>
        /// <returns>The their contents of the ini entry, or the default value.</returns>
        [Obsolete("Use IniFile Classes instead.", true)]
        public int GetIniValue(string section, string entry, int defaultVal, string iniFile)
        {
            // Inside this Obsolete(error) member, the call to another obsolete overload still
            // compiles. Calls from code outside obsolete members do not.
            int returnValue = defaultVal;
            int.TryParse(this.GetIniValue(section, entry, defaultVal.ToString(), iniFile), out returnValue);
            return returnValue;
        }

        /// <summary>
        /// Gets the value (boolean) of the specified ini entry.
        /// </summary>
        /// <param name="section">The ini file section name.</param>
        /// <param name="entry">The entry name.</param>
        /// <param name="defaultVal">The default value.</param>
        /// <param name="iniFile">The name of the ini file.</param>
        /// <returns>The their contents of the ini entry, or the default value.</returns>
        [Obsolete("Use IniFile Classes instead.", true)]
        public bool GetIniValue(string section, string entry, bool defaultVal, string iniFile)
        {
            bool returnValue = defaultVal;
            bool.TryParse(this.GetIniValue(section, entry, defaultVal.ToString(), iniFile), out returnValue);
            return returnValue;
        }

        /// <summary>
        /// Gets the value (string) of the specified ini entry.
        /// </summary>
        /// <param name="section">The ini file section name.</param>
        /// <param name="entry">The entry name.</param>
        /// <param name="defaultVal">The default value.</param>
        /// <param name="iniFile">The name of the ini file.</param>
        /// <returns>The their contents of the ini entry, or the default value.</returns>
        [Obsolete("Use IniFile Classes instead.", true)]
        public string GetIniValue(string section, string entry, string defaultVal, string iniFile)
        {
            if (null == this.RapidFileClass)
            {
                throw new NORLETECCompoundFileException(HResults.E_InvalidRapidFileObject);
            }

            if (0 == this.FileHandle)
            {
                throw new NORLETECCompoundFileException(HResults.E_InvalidFileHandle);
            }

            if (string.IsNullOrEmpty(section))
            {
                throw new ArgumentException();
            }

            if (string.IsNullOrEmpty(entry))
            {
                throw new ArgumentException();
            }

            // An empty default is rejected, so the int and bool overloads always pass a non-empty
            // string.
            if (string.IsNullOrEmpty(defaultVal))
            {
                throw new ArgumentException();
            }

            if (string.IsNullOrEmpty(iniFile))
            {
                throw new ArgumentException();
            }

            return this.GetProfileString(section, entry, defaultVal, iniFile);
        }

        /// <summary>
        /// Writes the integer value to an ini file.
        /// </summary>
        /// <param name="section">The ini file section name.</param>
        /// <param name="entry">The entry name.</param>
        /// <param name="val">The value.</param>
        /// <param name="iniFile">The name of the ini file.</param>
        [Obsolete("Use IniFile Classes instead.", true)]
        public void WriteIniValue(string section, string entry, int val, string iniFile)
        {
            this.WriteIniValue(section, entry, val.ToString(), iniFile);
        }

        /// <summary>
        /// Writes the boolean value to an ini file.
        /// </summary>
        /// <param name="section">The ini file section name.</param>
        /// <param name="entry">The entry name.</param>
        /// <param name="val">The value.</param>
        /// <param name="iniFile">The name of the ini file.</param>
        [Obsolete("Use IniFile Classes instead.", true)]
        public void WriteIniValue(string section, string entry, bool val, string iniFile)
        {
            this.WriteIniValue(section, entry, val.ToString(), iniFile);
        }

        /// <summary>
        /// Writes the string value to an ini file.
        /// </summary>
        /// <param name="section">The ini file section name.</param>
        /// <param name="entry">The entry name.</param>
        /// <param name="val">The value.</param>
        /// <param name="iniFile">The name of the ini file.</param>
        [Obsolete("Use IniFile Classes instead.", true)]
        public void WriteIniValue(string section, string entry, string val, string iniFile)
        {
            if (null == this.RapidFileClass)
            {
                throw new NORLETECCompoundFileException(HResults.E_InvalidRapidFileObject);
            }

            if (0 == this.FileHandle)
            {
                throw new NORLETECCompoundFileException(HResults.E_InvalidFileHandle);
            }

            if (string.IsNullOrEmpty(section))
            {
                throw new ArgumentException();
            }

            if (string.IsNullOrEmpty(entry))
            {
                throw new ArgumentException();
            }

            // Empty values are rejected, so an entry cannot be set to an empty string through this
            // method.
            if (string.IsNullOrEmpty(val))
            {
                throw new ArgumentException();
            }

            if (string.IsNullOrEmpty(iniFile))
            {
                throw new ArgumentException();
            }

            this.WriteProfileString(section, entry, val, iniFile);
        }
        #endregion

        #region Misc
        /// <summary>
        /// Gets the type of the node.
        /// </summary>
        /// <param name="nodePath">The node path.</param>
        /// <returns>The node type.</returns>
        public NodeTypes GetNodeType(string nodePath)
        {
            if (null == this.RapidFileClass)
            {
                throw new NORLETECCompoundFileException(HResults.E_InvalidRapidFileObject);
            }

            if (0 == this.FileHandle)
            {
                throw new NORLETECCompoundFileException(HResults.E_InvalidFileHandle);
            }

            NodeTypes returnValue = NodeTypes.Invalid;

            // The stream is opened read-only only to test that it exists, and is closed at once. A
            // zero handle means it could not be opened and is reported as NotExists.
            int streamHandle = this.RapidFileClass.OpenStream(this.FileHandle, nodePath, (int)LegacyOpenFlags.ReadOnly);
            if (0 != streamHandle)
            {
                this.RapidFileClass.CloseStream(streamHandle);

                // This goes through ReadTagData, so read listeners fire for this check too.
                if (0 != this.ReadTagData(nodePath).Length)
                {
                    returnValue = NodeTypes.StreamWithData;
                }
                else
                {
                    returnValue = NodeTypes.EmptyStream;
                }
            }
            else
            {
                returnValue = NodeTypes.NotExists;
            }

            return returnValue;
        }

        /// <summary>
        /// Gets the size of the storage.
        /// </summary>
        /// <param name="storage">The storage path.</param>
        /// <param name="recursive">if set to <c>true</c> [recursive].</param>
        /// <returns>The size of the storage.</returns>
        public long GetStorageSize(string storage, bool recursive)
        {
            long returnValue = 0;

            // Names are collected before the directory change. A failed ChDir returns -1, which
            // differs from 0 for a storage with no streams. On success the working directory is
            // left at the storage.
            string[] names = this.GetStreamNames(storage, AllSearchPattern, recursive);

            if (false == this.ChDir(storage))
            {
                return -1;
            }

            foreach (string file in names)
            {
                int size = this.GetStreamLength(file);
                // Each length is an int but the total is a long, so many large streams add up
                // without overflowing.
                returnValue += size;
            }

            return returnValue;
        }
        #endregion

        #region Font Methods

        /// <summary>
        /// Looks up and/or persists the data associated with the specified tag
        /// name.
        /// </summary>
        public void SaveFontInfo()
        {
            // If the fonts were never loaded there is nothing to save, and the font stream in the
            // file is left as it is.
            if (null == this._fontInfo)
            {
                return;
            }

            using (BinaryWriter writer = new BinaryWriter(new MemoryStream()))
            {
                // Iterate over the fonts and write them
                for (int i = 0; i < this._fontInfo.Count; i++)
                {
                    ReportFontInfo info = this._fontInfo[i];
                    WriteFontInfo(writer, info);
                }

                // The addendum fonts follow the regular list in the same record layout.
                if (this._fontInfo.AddendumFont != null)
                {
                    WriteFontInfo(writer, this._fontInfo.AddendumFont);
                }

                if (this._fontInfo.AddendumHeaderFont != null)
                {
                    WriteFontInfo(writer, this._fontInfo.AddendumHeaderFont);
                }

                // Rewinds before copying out; otherwise the read would start at the end and return
                // no bytes. BinaryWriter.Seek flushes the writer first.
                writer.Seek(0, SeekOrigin.Begin);

                byte[] data = new byte[writer.BaseStream.Length];
                writer.BaseStream.Read(data, 0, data.Length);

                this.WriteAllBytes(_ReportFontInfoStreamPath, data);
            }
        }

        private static void WriteFontInfo(BinaryWriter writer, ReportFontInfo info)
        {
            int size = Marshal.SizeOf(typeof(LOGFONT16));
            int sizeString = Marshal.SizeOf(typeof(LOGFONT16Name));

            // The write order here is reference count, LOGFONT16 bytes, face-name bytes, then
            // colour. It has to match the order BuildFontInfo reads back, field for field.
            writer.Write(info.ReferenceCount);

            // The 32-bit LOGFONT values are narrowed to short, so anything outside -32768..32767
            // wraps instead of failing.
            LOGFONT16 logFont16 = new LOGFONT16()
            {
                lfHeight = (short)info.LogFont.lfHeight,
                lfWidth = (short)info.LogFont.lfWidth,
                lfEscapement = (short)info.LogFont.lfEscapement,
                lfOrientation = (short)info.LogFont.lfOrientation,
                lfWeight = (short)info.LogFont.lfWeight,
                lfItalic = info.LogFont.lfItalic,
                lfUnderline = info.LogFont.lfUnderline,
                lfStrikeOut = info.LogFont.lfStrikeOut,
                lfCharSet = info.LogFont.lfCharSet,
                lfOutPrecision = info.LogFont.lfOutPrecision,
                lfClipPrecision = info.LogFont.lfClipPrecision,
                lfQuality = info.LogFont.lfQuality,
                lfPitchAndFamily = info.LogFont.lfPitchAndFamily
            };
            {
                // The struct goes through unmanaged memory to get its exact marshaled bytes. The
                // face name follows the same way as a separate block.
                byte[] data = new byte[size];// Blank byte array

                // Struct pointer - Allocate memory for struct
                IntPtr pStruct = Marshal.AllocHGlobal(size);

                // copy the struct data into the struct pointer
                Marshal.StructureToPtr(logFont16, pStruct, true);

                Marshal.Copy(pStruct, data, 0, size);

                // free the allocated memory
                Marshal.FreeHGlobal(pStruct);

                writer.Write(data);

                LOGFONT16Name name = new LOGFONT16Name() { lfFaceName = info.LogFont.lfFaceName };
                data = new byte[sizeString];

                pStruct = Marshal.AllocHGlobal(sizeString);

                Marshal.StructureToPtr(name, pStruct, true);

                Marshal.Copy(pStruct, data, 0, sizeString);

                Marshal.FreeHGlobal(pStruct);

                writer.Write(data);

                writer.Write(System.Drawing.ColorTranslator.ToWin32(info.Color));
            }
        }

        private void BuildFontInfo()
        {
            // Built once per instance. SaveFontInfo writes only what was loaded or added here.
            if (null != this._fontInfo)
            {
                return;
            }
            this._fontInfo = new FontInfo();

            int size = Marshal.SizeOf(typeof(LOGFONT16));
            int sizeString = Marshal.SizeOf(typeof(LOGFONT16Name));
            
            byte[] logFontData = new byte[size];
            byte[] logFontNameData = new byte[sizeString];

            ICompoundStream stream = this.ReadStream(_ReportFontInfoStreamPath);

            // no fragment data
            if (stream.RawData == null)
            {
                // A missing font stream gives one default font: Arial, black, reference count 1.
                // This way FontInfo is not empty in that case.
                ReportFontInfo defaultInfo = new ReportFontInfo();

                defaultInfo.LogFont = new LOGFONT()
                {
                    lfHeight = -38,
                    lfWidth = 0,
                    lfEscapement = 0,
                    lfOrientation = 0,
                    lfWeight = 400,
                    lfItalic = 0,
                    lfUnderline = 0,
                    lfStrikeOut = 0,
                    lfCharSet = 1,
                    lfOutPrecision = 4,
                    lfClipPrecision = 0,
                    lfQuality = 0,
                    lfPitchAndFamily = 34,
                    lfFaceName = "Arial"
                };

                defaultInfo.Color = System.Drawing.Color.FromKnownColor(System.Drawing.KnownColor.Black);

                defaultInfo.ReferenceCount = 1;

                this._fontInfo.Add(defaultInfo);
            }
            else
            {
                using (BinaryReader reader = new BinaryReader(new MemoryStream(stream.RawData)))
                {
                    // each font record occupies 56 bytes
                    int count = stream.RawData.Length / 56;
                    for (int i = 0; i < count; i++)
                    {
                        ReportFontInfo info = new ReportFontInfo();

                        info.ReferenceCount = reader.ReadInt16();
                        logFontData = reader.ReadBytes(size);

                        // The array is pinned so PtrToStructure can read from its address. The
                        // handle is freed right after the copy.
                        GCHandle gch = GCHandle.Alloc(logFontData, GCHandleType.Pinned);

                        LOGFONT16 logFont16 = (LOGFONT16)Marshal.PtrToStructure(gch.AddrOfPinnedObject(), typeof(LOGFONT16));

                        gch.Free();

                        logFontNameData = reader.ReadBytes(sizeString);

                        gch = GCHandle.Alloc(logFontNameData, GCHandleType.Pinned);

                        LOGFONT16Name logFont16Name = (LOGFONT16Name)Marshal.PtrToStructure(gch.AddrOfPinnedObject(), typeof(LOGFONT16Name));

                        gch.Free();

                        info.LogFont = new LOGFONT()
                        {
                            lfHeight = logFont16.lfHeight,
                            lfWidth = logFont16.lfWidth,
                            lfEscapement = logFont16.lfEscapement,
                            lfOrientation = logFont16.lfOrientation,
                            lfWeight = logFont16.lfWeight,
                            lfItalic = logFont16.lfItalic,
                            lfUnderline = logFont16.lfUnderline,
                            lfStrikeOut = logFont16.lfStrikeOut,
                            lfCharSet = logFont16.lfCharSet,
                            lfOutPrecision = logFont16.lfOutPrecision,
                            lfClipPrecision = logFont16.lfClipPrecision,
                            lfQuality = logFont16.lfQuality,
                            lfPitchAndFamily = logFont16.lfPitchAndFamily,
                            lfFaceName = logFont16Name.lfFaceName
                        };

                        int rgbVal = reader.ReadInt32();
                        // Only the low three bytes are used. The lowest becomes red, the next
                        // green and the third blue, and alpha is always 255. For example
                        // 0x00FF8000 gives red 0x00, green 0x80 and blue 0xFF.
                        info.Color = System.Drawing.Color.FromArgb(rgbVal & 0xff, (rgbVal & 0xff00) >> 8, (rgbVal & 0xff0000) >> 16);

                        this._fontInfo.Add(info);
                    }
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// Extend the <see cref="FileSystemException"/> for NORLETECReportFile
    /// exceptions.
    /// </summary>
    [Serializable]
    internal class NORLETECReportFileException : FileSystemException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NORLETECReportFileException"/> class.
        /// </summary>
        /// <param name="info">The info.</param>
        /// <param name="context">The context.</param>
        public NORLETECReportFileException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NORLETECReportFileException"/> class.
        /// </summary>
        /// <param name="hresult">The HResult.</param>
        public NORLETECReportFileException(uint hresult)
            : base(null, hresult, string.Empty)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NORLETECReportFileException"/> class.
        /// </summary>
        /// <param name="hresult">The HResult.</param>
        /// <param name="message">The message format.</param>
        /// <param name="args">The args.</param>
        public NORLETECReportFileException(uint hresult, string message, params object[] args)
            : base(null, hresult, message, args)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NORLETECReportFileException"/> class.
        /// </summary>
        /// <param name="inner">The inner exception.</param>
        /// <param name="hresult">The HResult.</param>
        /// <param name="message">The message format.</param>
        /// <param name="args">The args.</param>
        public NORLETECReportFileException(Exception inner, uint hresult, string message, params object[] args)
            : base(inner, hresult, message, args)
        {
        }
    }
}
