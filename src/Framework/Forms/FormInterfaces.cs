using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;

using NORLETEC.Framework.Forms.Collections;
using NORLETEC.Framework.Forms.Sky;

namespace NORLETEC.Framework.Forms {

    /// <summary>Defines the stock form icon types.</summary>
    public enum StockFormIcon : short {
        /// <summary>
        /// Declared as short, so the values must stay within the short range when stored.
        /// </summary>
        Generic = 0,
        Invoice,
        Letter,
        Flood,
        Image,
        License,
        Generic2,
        MapPage,
        Order,
        Photo,
        Plat,
        Sketch,
        Title,
        Unavailable,
        GenericAttachment
    }

    /// <summary>
    /// The values are ordinal type codes, not bit flags; Null is 0xFFFFFFFF, the 32-bit all-ones
    /// value, not the full 64-bit maximum.
    /// </summary>
    public enum AdditionalFormInfoType : ulong {
        FieldValidator      = 0x0000000000000001,
        PrimarySpecialCasing  = 0x0000000000000002,
        MultipartSpecialCasing  = 0x0000000000000003,
        PagePrintableList   = 0x0000000000000004,
        RulesPackage        = 0x0000000000000005,
        ParLogicPlaylist    = 0x0000000000000006,
        FieldInfoList       = 0x0000000000000007,
        /// <summary>
        /// Marks an absent or unset record type.
        /// </summary>
        Null                = 0xFFFFFFFF
    }

    /// <summary>
    /// Bit flags stored as ushort; a form can carry more than one classification, each with its own
    /// IsXxx property on IFormHeader.
    /// </summary>
    [Flags]
    public enum FormClassifications : ushort {
        None               = 0x0000,
        Replicated         = 0x0001,
        Main               = 0x0002,
        Supplemental       = 0x0004,
        Exhibit            = 0x0008,
        BusinessManagement = 0x0010
    }

    /// <summary>
    /// The values are not contiguous; each landscape value differs from its portrait value, so they
    /// must be kept as listed.
    /// </summary>
    public enum PageType {
        NORLETEC_PG_UNKNOWN = 0,
        NORLETEC_PG_LETTER = 1,
        NORLETEC_PG_LEGAL = 5,
        NORLETEC_PG_EXECUTIVE = 7,
        NORLETEC_PG_A4 = 9,
        NORLETEC_PG_LETTER_LANDSCAPE = 20,
        NORLETEC_PG_LEGAL_LANDSCAPE = 37,
        /// <summary>
        /// 32775 and 32777 are the portrait values 7 and 9 with bit 0x8000 set.
        /// </summary>
        NORLETEC_PG_EXECUTIVE_LANDSCAPE = 32775,
        NORLETEC_PG_A4_LANDSCAPE = 32777
    }

    /// <summary>
    /// Tags the type held in IFunctionParam.Value, so a reader can cast Value to the right type.
    /// </summary>
    public enum ParameterId {
        Null = 0,
        Int,
        Float,
        Bool,
        String,
        LogFont,
        Bitmap,
        LineType,
        Orientation,
        InversionType,
        JustifyType,
        BoxType,
        BannerType,
        FontType,
        FontStyle,
        FontWarp,
        IntVMI,
        IntHMI,
        IntLMargin,
        BitmapFilepath
    }

    /// <summary>
    /// Size gives the length of Data in bytes.
    /// </summary>
    public interface IAdditionalFormInfo {
        AdditionalFormInfoType Type { get; }
        int Size { get; }
        byte[] Data { get; }
    }

    public interface IFunctionParam {
        ParameterId Type { get; set; }
        object Value { get; set; }
    }

    /// <summary>
    /// The Raw values hold the bits as stored; Flags and Format are their typed views.
    /// </summary>
    public interface IField {
        string TagName { get; set; }
        string Description { get; set; }
        FieldFlags Flags { get; }
        FieldFormat Format { get; }
        uint RawFlags { get; }
        uint RawFormat { get; }
        /// <summary>
        /// These indexes locate the field in the form &gt; page &gt; section &gt; subsection tree.
        /// </summary>
        int FormIndex { get; set; }
        int PageIndex { get; set; }
        int SectionIndex { get; set; }
        int SubSectionIndex { get; set; }
        int FieldIndex { get; set; }
        IForm ParentForm { get; set; }
        /// <summary>
        /// A field may appear at more than one rectangle on the page.
        /// </summary>
        List<Rectangle> Positions { get; set; }
    }

    public interface IFormVisualObject : IFormObject {
        Rectangle BannerRect { get; set; }
        Rectangle AreaRect { get; set; }
        int AreaWidth { get; set; }
        Rectangle VisibleAreaRect { get; set; }
        Rectangle VisibleBannerRect { get; set; }
        Point Anchor { get; set; }
        /// <summary>
        /// One collection of drawing commands for each function group.
        /// </summary>
        FormFunctionCollection[] FormFunctions { get; }
    }

    /// <summary>
    /// VMI and HMI are the vertical and horizontal motion steps drawing commands use; DPI scales
    /// them to device pixels.
    /// </summary>
    public interface IPage : IFormVisualObject, IFormObject {
        IForm ParentForm { get; }
        short PageType { get; set; }
        int VMI { get; set; }
        int HMI { get; set; }
        int DPI { get; set; }
        SectionCollection Sections { get; }

        ISection this[int section] { get; }

        /// <summary>
        /// pageIndex is written with the page so it can be located again on load.
        /// </summary>
        bool Save(BinaryWriter writer, int pageIndex);
    }

    public interface ISection : IFormVisualObject, IFormObject {
        IPage ParentPage { get; }
        SubSectionCollection SubSections { get; }

        ISubSection this[int subSection] { get; }
    }

    public interface ISubSection : IFormVisualObject, IFormObject {
        ISection ParentSection { get; }
        /// <summary>
        /// These flags show which kinds of repeated group data the subsection holds.
        /// </summary>
        bool HasComparables { get; }
        bool HasImages { get; }
        bool HasMaps { get; }
        FormGroup GroupType { get; }
        int GroupIndex { get; }
        string ComparablePath { get; }
    }

    public interface IFormHeader {
        /// <summary>
        /// Version numbers come from the stored header and are read-only.
        /// </summary>
        ushort MajorVer { get; }
        ushort MinorVer { get; }
        DateTime Created { get; set; }
        StockFormIcon Icon { get; set; }
        uint RawFormSize { get; set; }
        FormClassifications Classifications { get; set; }

        /// <summary>
        /// These booleans mirror single bits of Classifications, so setting one changes that value.
        /// </summary>
        bool IsReplicated { get; set; }
        bool IsMain { get; set; }
        bool IsSupplemental { get; set; }
        bool IsExhibit { get; set; }
        bool IsBusinessManagement { get; set; }

        /// <summary>
        /// Reads from the current position of the stream.
        /// </summary>
        void Load(Stream stream);
        void Save(BinaryWriter writer);
    }

    /// <summary>Obtains form titles and the location (path) of tag data with 
    /// by just reading a portion of the form.</summary>
    internal interface IFormPeekInfo {
        /// <summary>
        /// Only a leading portion of the form file is read to fill these.
        /// </summary>
        IFormHeader FormHeader { get; }

        string Name { get; }
        string Description { get; }
        string CommandLine { get; }
        string Keywords { get; }
        string CommonRoot { get; }
        /// <summary>
        /// ActualCommandLine may differ from CommandLine once the form is resolved for a report.
        /// </summary>
        string ActualCommandLine { get; }

        List<string> TagPaths { get; }
        List<IField> RawFields { get; }
        string FormId { get; }
    }

    /// <summary>Manages and caches forms.</summary>
    internal interface IFormFileManager {

        /// <summary>If set, looks for forms in the given folder.</summary>
        string FormsFolder { set; get; }

        /// <summary>If set, looks for forms in the subfolders under the given 
        /// folder (FormsFolder).</summary>
        bool LookInSubFolders { set; get; }

        /// <summary>
        /// File names of all forms found in FormsFolder, and in its subfolders when
        /// LookInSubFolders is true.
        /// </summary>
        string[] FormFilenames { get; }

        /// <summary>Path to a form file.</summary>
        /// <param name="formName">The form's name as indicated by its header.
        /// </param>
        /// <returns>The path.</returns>
        IForm GetFormByFormname(string formName);

        /// <summary>Path to a form file.</summary>
        /// <param name="formName">The form's name as indicated by its header.
        /// </param>
        /// <param name="downloadIfNeeded">Download if needed.</param>
        /// <returns>The path or null if not found and download not requested 
        /// or failed.</returns>
        IForm GetFormByFormname(string formName, bool downloadIfNeeded);

        /// <summary>Path to a form file.</summary>
        /// <param name="filename">The form's filename, such as "Form1.SEF".
        /// </param>
        /// <returns>The path.</returns>
        IForm GetFormByFilename(string filename);

        /// <summary>Path to a form file.</summary>
        /// <param name="filename">The form's filename, such as "Form1.SEF".
        /// </param>
        /// <param name="downloadIfNeeded">Download if needed.</param>
        /// <returns>The path or null if not found and download not requested 
        /// or failed.</returns>
        IForm GetFormByFilename(string filename, bool downloadIfNeeded);

        /// <summary>Path to a form file.</summary>
        /// <param name="formId">The form's unique form id from the reports 
        /// Config.ini file.</param>
        IForm GetFormByFormId(string formId);

        /// <summary>Path to a form file.</summary>
        /// <param name="formId">The form's unique form id from the reports 
        /// Config.ini file.</param>
        /// <returns>The path or null if not found and download not requested 
        /// or failed.</returns>
        IForm GetFormByFormId(string formId, bool downloadIfNeeded);

        /// <summary>Gets the forms name and Tag Data paths without loading 
        /// the entire form.</summary>
        /// <param name="formname">The form's name with or without extension.
        /// </param>
        /// <param name="loadTagPaths">Load tag paths.</param>
        /// <returns>IFormPeekInfo interface.</returns>
        IFormPeekInfo PeekFormByFormname(string formname, bool loadTagPaths);

        /// <summary>Gets the forms name and Tag Data paths without loading 
        /// the entire form.</summary>
        /// <param name="formname">The form's name with or without extension.
        /// </param>
        /// <param name="loadTagPaths">Load tag paths.</param>
        /// <param name="loadRawFields">Load raw fields.</param>
        /// <returns>IFormPeekInfo interface.</returns>
        IFormPeekInfo PeekFormByFormname(string formname, bool loadTagPaths,
            bool loadRawFields);

        /// <summary>Gets the forms name and Tag Data paths without loading 
        /// the entire form.</summary>
        /// <param name="formname">The form's includes extension.</param>
        /// <param name="loadTagPaths">Load tag paths.</param>
        /// <returns>IFormPeekInfo interface.</returns>
        IFormPeekInfo PeekFormByFilename(string filename, bool loadTagPaths);

        /// <summary>Gets the forms name and Tag Data paths without loading 
        /// the entire form.</summary>
        /// <param name="formname">The form's includes extension.</param>
        /// <param name="loadTagPaths">Load tag paths.</param>
        /// <param name="loadRawFields">Load raw fields.</param>
        /// <returns>IFormPeekInfo interface.</returns>
        IFormPeekInfo PeekFormByFilename(string filename, bool loadTagPaths,
            bool loadRawFields);
    } // IFormFileManager

    /// <summary>Defines all printer functions used by forms.</summary>
    public interface IFormFunction {
        /// <summary>
        /// Says which entry of FormFunctionId this command is, and so which parameters it carries.
        /// </summary>
        FormFunctionId Type { get; set; }

        /// <summary>Access to the function's parameters.</summary>
        IFunctionParam[] Params { get; }

        /// <summary>The parameter count.</summary>
        int ParamCount { get; }

        /// <summary>Gets parameter type by index.</summary>
        /// <param name="parameterIndex">Zero based index.</param>
        /// <returns>A ParameterId.</returns>
        ParameterId GetParamType(int parameterIndex);

        /// <summary>Determines if the object is a visible during printing.
        /// </summary>
        /// <returns>True if object is visible, otherwise false.</returns>
        bool IsVisibleObject();
    } // IFormFunction

    /// <summary>
    /// The listed values up to MoveField are sequential; the later commands sit from 256 up, so new
    /// sequential entries must stay below 256.
    /// </summary>
    public enum FormFunctionId {
        None,
        DrawHLine,
        DrawVLine,
        DrawShade,
        DrawLineBox,
        DrawBox,
        DrawText,
        DrawBanner,
        SetFont,
        SetFontEx,
        SetAbs,
        SetHAbs,
        SetVAbs,
        SetHRel,
        SetVRel,
        Jump,
        JumpH,
        JumpV,
        Save,
        SetLMargin,
        SetHMI,
        SetVMI,
        SetCR,
        SetCRLF,
        SetLF,
        CharSpacing,
        JumpSave,
        InsertBMP,
        IfOptInt,
        IfOptStr,
        IfOptBool,
        IfTagData,
        IfPrimary,
        Else,
        EndIf,
        DrawBannerEx,
        SetFont2,
        DrawBanner2,
        AbsCharSpacing,
        DrawDesignField,
        ClearField,
        MoveField,
        MoveImage,
        /// <summary>
        /// Fixed at 256 and up so these do not clash with the sequential ids above.
        /// </summary>
        AddField = 256,
        GrowField = 257,
        InsertBMPByFile = 258,
    }

    /// <summary>
    /// FormId is derived from other form data rather than set directly.
    /// </summary>
    public interface IForm : IFormObject {
        string Description { get; set; }
        string CmdLine { get; set; }
        string CommonRoot { get; set; }
        string FormId { get; } // calculated.
        string ActualCommandLine { get; set; }
        IFormHeader Header { get; }

        ICommandLine CommandLine { get; }

        string Keywords { get; set; }
        bool HasFieldDescriptions { get; }

        PageCollection Pages { get; }
        AdditionalFormInfoCollection AdditionalFormInfoList { get; }

        /// <summary>
        /// The tag data paths used by all fields on this form.
        /// </summary>
        IEnumerable<string> TagDataPaths { get; }
        IEnumerable<IFormGroupInfo> FormGroupInfos { get; }


        /// <summary>
        /// Zero-based page index into Pages.
        /// </summary>
        IPage this[int page] { get; }

        IField[] GetFieldsForPage(int page);
        string[] GetFieldNamesForPage(int page);
        IEnumerable<IField> GetFieldsForFormGroup(FormGroup group);
        /// <summary>
        /// iteration selects one repeat of a form group, such as one comparable.
        /// </summary>
        IEnumerable<IField> GetFieldsForFormGroup(FormGroup group, 
            int iteration);

        void Save(BinaryWriter writer);
        void Save(string filename);

        /// <summary>
        /// The command line passed in applies to this load.
        /// </summary>
        void Load(string filename, string commandLine);

        void Load(FileStream stream, string commandLine);
    }

    /// <summary>
    /// The parameters parsed from a form's command line.
    /// </summary>
    public interface ICommandLine {
        /// <summary>Paramater count.</summary>
        int Count { get; }

        /// <summary>Gets a parmeter by index.</summary>
        /// <param name="param">Zero based index.</param>
        /// <returns>The string value of the parameter.</returns>
        string this[int param] { get; }

        /// <returns>The command line, including an empty command string at the 
        /// end so it will be wrriten to the file.</returns>
        string ToString();

        /// <summary>Attempt to parse a command line.</summary>
        /// <param name="cmdLine">The command line to parse.</param>
        /// <exception cref="ArgumentNullException">When cmdLine is 
        /// null.</exception>
        void Parse(string cmdLine);
    }
}
