using System.Collections.Generic;
using NORLETEC.Framework.Forms;
using NORLETEC.Framework.Forms.Sky;
using NORLETEC.Framework.FileSystem;
using NORLETEC.Framework.ReportUtils.Models;

namespace NORLETEC.Framework.ReportUtils
{
    /// <summary>
    /// Rebuilds a report's pack and options from its data storages.
    /// </summary>
    internal interface IPakBuilder
    {
        IFormFileManager FormFileManager { get; set; }
        bool AssignFileId { get; set; }
        string PakName { get; set; }
        string Picklist { get; set; }
        bool NeedsFormatFlags { get; set; }
        bool NeedsCompanyInfo { get; set; }
        bool UpdateAddenda { get; set; }
        bool NeedsTOC { get; set; }
        bool PostConvertImport { get; set; }
        bool VITOrderAccept { get; set; }

        void CreatePak(IReportFile reportFile);
    }

    /// <summary>
    /// Writes images into the image slots of a report's forms.
    /// </summary>
    internal interface IImageWriter
    {
        IEnumerable<Error> Write(IEnumerable<LayoutInsertRecord> records);
        IEnumerable<Error> Write(LayoutInsertRecord layoutRecord);
    }

    /// <summary>
    /// Finds the image slots of a form.
    /// </summary>
    internal interface IImageSlotInfoGenerator
    {
        ImageLayoutInfo GetImageLayoutInfo(string formId, int instance);
        ImageLayoutInfo GetImageLayoutInfo(FormDefinition formDef);
    }

    /// <summary>
    /// Writes tag data checked against the form definition.
    /// </summary>
    internal interface ITagWriter
    {
        void WriteTagData(string tagPath, string tagData);
        void WriteTagData(string tagPath, string tagData, bool tagMustExist);
    }

    /// <summary>
    /// Repairs one kind of fault in a report.
    /// </summary>
    internal interface IReportFileHealer
    {
        void Heal(string reportFilename);
        void Heal(IReportFile report);
    }

    /// <summary>
    /// Lists the comparables and subjects of each group found on a set of forms.
    /// </summary>
    internal interface IComparableInfo2
    {
        IEnumerable<ComparableInfoEntry> GetEntries(IEnumerable<string> formIds);
        IEnumerable<ComparableInfoEntry> GetEntries(IConfigIniFile configIniFile);
        int GetComparableCount(FormGroup compType);
        string GetComparablePath(FormGroup compType, int compIndex);
    }

    /// <summary>
    /// One comparable or subject: its group, 1-based instance and the first path seen for it.
    /// </summary>
    internal class ComparableInfoEntry
    {
        public FormGroup Group { get; set; }
        public int Instance { get; set; }
        public string BasePath { get; set; }
    }

    internal interface IFormInfoRepository
    {
        IDictionary<string, FormInfo> Infos { get; }
        FormInfo this[string formId] { get; }
    }

    internal interface IImageSlotInfoRepository
    {
        IList<ImageLayoutInfo> Infos { get; }
        ImageLayoutInfo GetLayoutInfo(string formId);
    }
}
