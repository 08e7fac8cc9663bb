using System;
using System.ComponentModel;

using NORLETEC.Framework.Forms.Sky;

namespace NORLETEC.Framework.FileSystem {
    /// <summary>An enumeration of nodes types.</summary>
    [Flags]
    public enum NodeTypes
    {
        /// <summary>
        /// Invalid is zero, so a HasFlag test for it is always true; compare for equality instead.
        /// </summary>
        Invalid      = 0x0000,
        NotExists    = 0x0001,
        EmptyStream  = 0x0002,
        /// <summary>
        /// StreamWithData equals NotExists | EmptyStream, so testing for EmptyStream with HasFlag
        /// also matches a stream with data; compare the whole value.
        /// </summary>
        StreamWithData = 0x0003
    }

    /// <summary>An enumeration of the photo index options.</summary>
    public enum PhotoSize
    {
        /// <summary>
        /// The numeric values are part of the contract; a new size goes at the end so stored or
        /// passed values keep their meaning.
        /// </summary>
        ThreeByFive = 0,
        FourBySix
    }

    /// <summary>Options passed to ReadTagInfo/WriteTagInfo for how to read 
    /// the tag info.</summary>
    [Flags]
    public enum TagOptions
    {
        /// <summary>
        /// Each option is a single bit so callers can combine them; a new option needs the next
        /// free bit.
        /// </summary>
        [Description("Read the tag data.")]
        TagStream          = 1 << 0,

        [Description("Read the addendum data.")]
        AddendumData       = 1 << 1,

        [Description("Read the Review Master Result.")]
        ReviewMasterResult = 1 << 2,

        [Description("Read any directed data.")]
        RedirectedData     = 1 << 3,

        /// <summary>
        /// FullTag sets every bit, so it also takes in any option added later.
        /// </summary>
        [Description("Read the tag and addenum data.")]
        FullTag            = int.MaxValue
    }

    /// <summary>Options used when opening a report explicitly for reading 
    /// or writing.</summary>
    [Flags]
    public enum LegacyOpenFlags
    {
        /// <summary>
        /// Opens what exists without creating it (no create bit).
        /// </summary>
        ReadOnly        = 0,
        /// <summary>
        /// Flags that may be combined with each other.
        /// </summary>
        OpenReadWrite   = 1 << 0,
        CreateReadWrite = 1 << 1,
        /// <summary>
        /// CreateAsCPF is zero, so it is the default when CreateAsRPD is not set, and
        /// HasFlag(CreateAsCPF) is always true.
        /// </summary>
        CreateAsCPF     = 0,
        CreateAsRPD     = 1 << 4,
        SupportLongFilenames = 1 << 5,
        Reserved1       = 1 << 6
    }

    /// <summary>Holds the data and additional information of a tag.</summary>
    public interface ITagInfo {
        /// <summary>
        /// Which of these members hold data depends on the TagOptions used when the info was read.
        /// </summary>
        ICompoundStream DataStream { get; set; }
        IAddendumData AddendumData { get; set; }
        IRMResultList RMResultList { get; set; }
        IRedirectedData RedirectedData { get; set; }
        bool IsImageRedirector { get; }
        bool IsDrawingRedirector { get; }
        bool IsMapRedirector { get; }
        bool IsSignature { get; }
    }

    /// <summary>Represents the open report file.</summary>
    public interface IReportFile : ICompoundFile, IDisposable {

        /// <summary>Gets the default configuration file. Not available via web service.</summary>
        IConfigIniFile DefaultConfigIniFile { get; }

        /// <summary>Gets the options file. Not available via web service.</summary>
        IOptionsIniFile OptionsIniFile { get; }

        /// <summary>Gets the file. Not available via web service.</summary>
        IPrePopIniFile PrePopIniFile { get; }

        /// <summary>Gets the alternate text ini file. Not available via web service.</summary>
        IIniFile AlternateTextIni { get; }

        /// <summary>Gets the file. Not available via web service.</summary>
        IAnalysisInfo AnalysisInfo { get; }

        /// <summary>Gets the file. Not available via web service.</summary>
        IChecklistInfo ChecklistInfo { get; }

        /// <summary>Gets the file. Not available via web service.</summary>
        IFontInfo FontInfo { get; }

        /// <summary>Open the report file for explicitly for reading or writing.</summary>
        /// <param name="filename">The report filename.</param>
        /// <param name="mode">The open mode.</param>
        /// <returns>True if successful otherwise false.</returns>
        bool Open(string filename, LegacyOpenFlags mode);

        /// <summary>Closes the open report.</summary>
        void Close();

        /// <summary>Normalizes a data tag name. With slight differences, this 
        /// returns the correct data tag path based on the current form. Not 
        /// available via web service.</summary>
        /// <param name="fullTagName">The tag name.</param>
        /// <returns>The normalized data tag name. An empty string on failure.
        /// </returns>
        string NormalizeDataTagName(string fullTagName);

        /// <summary>Normalizes a Review Master result tag name. With slight 
        /// differences, this returns the correct RM tag path based on the 
        /// current form. Not available via web service.</summary>
        /// <param name="fullTagName">The tag name.</param>
        /// <returns>The normalized RM result tag name. An empty string on 
        /// failure.</returns>
        string NormalizeRMResultTagName(string fullTagName);

        /// <summary>Normalizes a Review Master result tag name. With slight 
        /// differences, this returns the correct RM tag path based on the 
        /// current form. Not available via web service.</summary>
        /// <param name="fullTagName">The tag name.</param>
        /// <param name="ruleFileDescription">The rule file.</param>
        /// <returns>The normalized RM result tag name. An empty string on 
        /// failure.</returns>
        string NormalizeRMResultTagName(string fullTagName, 
            string ruleFileDescription);

        /// <summary>Normalizes a Checklist result tag name. With slight 
        /// differences, this returns the correct Checklist tag path based on 
        /// the current form. Not available via web service.</summary>
        /// <param name="fullTagName">The tag name.</param>
        /// <returns>The normalized Checklist result tag name. An empty string 
        /// on failure.</returns>
        string NormalizeClResultTagName(string fullTagName);

        /// <summary>Normalizes a Checklist result tag name. With slight 
        /// differences, this returns the correct Checklist tag path based on 
        /// the current form. Not available via web service.</summary>
        /// <param name="fullTagName">The tag name.</param>
        /// <param name="ruleFileDescription">The teckist file.</param>
        /// <returns>The normalized checklist result tag name. An empty string 
        /// on failure.</returns>
        string NormalizeClResultTagName(string fullTagName, 
            string ruleFileDescription);

        /// <summary>Does a tag of this name exist with the open report file or 
        /// does it need to be created. The name is normalized before 
        /// querying.</summary>
        /// <param name="tagName">The un-normalized tag name.</param>
        /// <param name="preserveCWD">Preserve the current working directory. 
        /// Needs to be true if performing multiple HasTag() checks because 
        /// the current working directory gets changed.</param>
        /// <returns>True if the tag exists.</returns>
        bool HasTag(string tagName, bool preserveCWD);

        /// <summary>Read the tag data.</summary>
        /// <remarks>A max length of a tag strings is dependent on level of 
        /// descriptive character substition at the time the tag was last written.
        /// The max is 16 (normal), 32 (Double W's are width 2) and 49 (if all 
        /// character expansions are used.)</remarks>
        /// <param name="tagIndicator">An int or string indicating the tag 
        /// index, tag path or form name/field description.</param>
        /// <returns>A string of  max 16 characters (16 is legacy max), 
        /// otherwise null on failure.</returns>
        string ReadTagData(object tagIndicator);

        /// <summary>Write the tag data.</summary>
        /// <param name="tagIndicator">An int or string indicating the tag 
        /// index, tag path or form name/field description.</param>
        /// <param name="tagData">A string of max 16 characters (16 is legacy 
        /// max) to write to the tag.</param>
        void WriteTagData(object tagIndicator, string tagData);

        /// <summary>Write the tag data.</summary>
        /// <param name="tagIndicator">An int or string indicating the tag 
        /// index, tag path or form name/field description.</param>
        /// <param name="tagData">A string of max 16 characters (16 is legacy 
        /// max) to write to the tag.</param>
        /// <param name="flags">The flags to assign the tag.</param>
        /// <param name="format">The format to assign the tag.</param>
        void WriteTagData(object tagIndicator, string tagData, FieldFlags flags, 
            FieldFormat format);

        /// <summary>Write the tag data.</summary>
        /// <param name="tagIndicator">An int or string indicating the tag 
        /// index, tag path or form name/field description.</param>
        /// <param name="tagData">A string of max 16 characters (16 is legacy 
        /// max) to write to the tag.</param>
        /// <param name="flags">The flags to assign the tag.</param>
        /// <param name="format">The format to assign the tag.</param>
        /// <param name="decimalPrecision">The decimal precision for the tag 
        /// data. Used only when flags.HasFlag(FieldFlags.DecimalPresent).
        /// </param>
        void WriteTagData(object tagIndicator, string tagData, FieldFlags flags, 
            FieldFormat format, short decimalPrecision);

        /// <summary>Write the tag data.</summary>
        /// <param name="tagIndicator">An int or string indicating the tag 
        /// index, tag path or form name/field description.</param>
        /// <param name="tagData">A string of max 16 characters (16 is legacy 
        /// max) to write to the tag.</param>
        /// <param name="flags">The flags to assign the tag.</param>
        /// <param name="format">The format to assign the tag.</param>
        /// <param name="fontIndex">The font index to assign the tag.</param>
        /// <param name="decimalPrecision">The decimal precision for the tag 
        /// data. Used only when flags.HasFlag(FieldFlags.DecimalPresent).
        /// </param>
        void WriteTagData(object tagIndicator, 
            string tagData, FieldFlags flags, FieldFormat format, 
            byte fontIndex, short decimalPrecision);

        /// <summary>Read the tag data and other information like addendum, 
        /// review master, or redirected data.</summary>
        /// <remarks>A max length of a tag strings is dependent on level of 
        /// descriptive character substition at the time the tag was last written.
        /// The max is 16 (normal), 32 (Double W's are width 2) and 49 (if all 
        /// character expansions are used.)</remarks>
        /// <param name="tagIndicator">An int or string indicating the tag 
        /// index, tag path or form name/field description.</param>
        /// <param name="options">A combination of one or many options to 
        /// specify what additional inforamtion (besidetag data) to read.
        /// </param>
        /// <returns>An ITagInfo with all the requested the tag information 
        /// specified by the options parameter. Null if the tag name does not 
        /// exists.</returns>
        ITagInfo ReadTagInfo(object tagIndicator, TagOptions options);

        /// <summary>
        /// Overloads that take the field element directly instead of an int or string indicator.
        /// </summary>
        ITagInfo ReadTagInfo(FieldEle field, TagOptions options);
        ITagInfo ReadTagInfo(FieldEle field, TagOptions options, bool allowFlagsFormatting);

        /// <summary>Write the tag data and other information like addendum, 
        /// review master, or redirected data.</summary>
        /// <param name="tagIndicator">An int or string indicating the tag 
        /// index, tag path or form name/field description.</param>
        /// <param name="tagInfo">The tag information to write.</param>
        /// <param name="options">A combination of one or many options to 
        /// specify what additional inforamtion (besidetag data) to write.
        /// </param>
        void WriteTagInfo(object tagIndicator, ITagInfo tagInfo, 
            TagOptions options);

        /// <summary>Saves the font info. Not available via web service.</summary>
        void SaveFontInfo();

        /// <summary>
        /// Tests against the result should compare whole values, since StreamWithData shares bits
        /// with NotExists and EmptyStream.
        /// </summary>
        NodeTypes GetNodeType(string nodePath);
        /// <summary>
        /// When recursive is true, the size presumably takes in nested storages as well as the
        /// named one.
        /// </summary>
        long GetStorageSize(string storage, bool recursive);
    }

    /// <summary>
    /// Create overloads with and without explicit open flags.
    /// </summary>
    internal interface IReportFileFactory {
        IReportFile Create(string reportFileName);
        IReportFile Create(string reportFileName, LegacyOpenFlags openFlag);
    }
}
