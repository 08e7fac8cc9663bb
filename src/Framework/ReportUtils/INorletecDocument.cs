using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using NORLETEC.Framework.Forms.Sky;
using NORLETEC.Framework.FileSystem;

namespace NORLETEC.Framework.ReportUtils
{
    /// <summary>
    /// An open NORLETEC report seen as a list of document items with access to its tag data.
    /// </summary>
    internal interface INorletecDocument : IDisposable
    {
        string MainForm { get; }
        IList<IDocumentItem> Items { get; }
        INorletecDocumentReviewMasterInfo AnalysisInfo { get; }
        INorletecDocumentReviewMasterInfo ChecklistInfo { get; }
        bool OwnsHandle { get; }

        void Open(string filename);
        void Open(string filename, string configIni);
        void Open(IReportFile reportFile);
        void Open(IReportFile reportFile, string configIni);
        void Close();

        ITagInfo GetTagInfo(FieldEle field);
        ITagInfo GetTagInfo(FieldEle field, TagOptions options);
        ITagInfo GetTagInfo(FieldEle field, TagOptions options, bool allowFlagsFormatting);
        [Obsolete("This overload potentially returns zero'd Flags and/or Formatting if the report file has them set to zero. The overload that takes a FieldEle is preferred.", true)]
        ITagInfo GetTagInfo(string tagName);
        [Obsolete("This overload potentially returns zero'd Flags and/or Formatting if the report file has them set to zero. The overload that takes a FieldEle is preferred.", true)]
        ITagInfo GetTagInfo(string tagName, TagOptions options);

        ReportFontInfo GetFontInfo(int fontIndex);
        bool HasTagData(FieldEle field);
        bool HasTagData(string tagName);
        Image GetImage(FieldEle field);
        bool ImageExists(FieldEle field);
        bool HasRedirectedImageData(FieldEle field);
        Image GetSketch(FieldEle field);
        bool SketchExists(FieldEle field);
        Stream GetAttachment(string attachmentName);
        string GetTextData(FieldEle field);
        byte[] GetSignatureBytes(FieldEle field);
        byte[] ReadRawTagData(string streamName);
        FieldEle GetFieldEle(string tagname);
        long GetFieldLocationId(string tagname);
    }

    /// <summary>
    /// The review results of a document, as shown for the analysis or the checklist run.
    /// </summary>
    internal interface INorletecDocumentReviewMasterInfo
    {
        bool HasResults { get; }
        bool PassedYes { get; }
        string LastRuleFileDescription { get; }
        string LastChecklistDescription { get; }
        System.Linq.IOrderedEnumerable<ITaggedRMResult> Results { get; }
    }

    /// <summary>
    /// Creates documents over a report, with form definitions from the given factory.
    /// </summary>
    internal class NorletecDocumentFactory
    {
        private readonly IFormDefinitionFactory _formDefFactory;

        public NorletecDocumentFactory(IFormDefinitionFactory formDefFactory)
        {
            _formDefFactory = formDefFactory;
        }

        /// <summary>
        /// Opens the report by name; the document owns it and closes it when disposed.
        /// </summary>
        public INorletecDocument Create(string filename)
        {
            var doc = new NorletecDocument(_formDefFactory);
            doc.Open(filename);
            return doc;
        }

        /// <summary>
        /// Wraps an open report; the caller keeps ownership of it.
        /// </summary>
        public INorletecDocument Create(IReportFile reportFile)
        {
            var doc = new NorletecDocument(_formDefFactory);
            doc.Open(reportFile);
            return doc;
        }
    }
}
