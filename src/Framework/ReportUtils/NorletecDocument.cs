/*
 * Wraps a report file and presents it as an ordered list of document items built from the entries
 * in one config.ini inside that file. Open picks the config.ini (the file's default one, or a
 * named one), builds review-master info for analysis and checklist data, then walks the config
 * entries to create form, missing-form, attachment and review-results items. Later lookups of tag
 * data, images, signatures, fonts and raw streams all go through the same ReportFile handle, so
 * Open must come before any of them. Close and Dispose release the handle only when this object
 * opened it itself.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Drawing;
using System.Linq;
using NORLETEC.Framework.Forms.Sky;
using NORLETEC.Framework.FileSystem;

namespace NORLETEC.Framework.ReportUtils
{
    /// <summary>
    /// Represents an NORLETEC report.
    /// </summary>
    internal class NorletecDocument : INorletecDocument, IDisposable
    {
        /// <summary>
        /// Supplies form definitions by moniker and per-moniker occurrence number while items are
        /// built in ProcessConfigIni; it is also passed on to both review-master info objects.
        /// </summary>
        private readonly IFormDefinitionFactory _formDefFactory;
        /// <summary>
        /// Actual handle to the NORLETEC report.
        /// </summary>
        private IReportFile ReportFile { get; set; }

        /// <summary>
        /// Reference to the config.ini file contained within the report file.
        /// </summary>
        private IConfigIniFile ConfigIni { get; set; }

        /// <summary>
        /// The read-only list of items/entries contained within this NORLETEC report.
        /// </summary>
        private readonly IList<IDocumentItem> _items = new List<IDocumentItem>();
        /// <summary>
        /// Per-moniker running count used by GetEntryIndex; the keys ignore case under the current
        /// culture and the counts are reset on each Open.
        /// </summary>
        private IDictionary<string, int> _entryIndexDict = new Dictionary<string, int>(StringComparer.CurrentCultureIgnoreCase);

        /// <summary>
        /// Instantiates a new instance of the <see cref="NorletecDocument"/> class.
        /// </summary>
        public NorletecDocument(IFormDefinitionFactory formDefFactory)
        {
            // Stays false until Open(string, string) creates its own ReportFile.
            OwnsHandle = false;
            _formDefFactory = formDefFactory;
        }

        ~NorletecDocument()
        {
            // Dispose(bool) ignores its flag, so the finalizer runs the same Close path as an
            // explicit Dispose.
            Dispose(false);
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public virtual void Dispose(bool disposing)
        {
            Close();
        }

        #endregion

        #region INorletecDocument Members

        public string MainForm
        {
            get
            {
                return ConfigIni.MainForm;
            }
        }

        public IList<IDocumentItem> Items
        {
            get { return _items; }
        }

        public INorletecDocumentReviewMasterInfo AnalysisInfo { get; private set; }

        public INorletecDocumentReviewMasterInfo ChecklistInfo { get; private set; }

        public bool OwnsHandle { get; private set; }

        public void Open(string filename)
        {
            Open(filename, string.Empty);
        }

        public void Open(string filename, string configIni)
        {
            // OwnsHandle is set after the inner Open call, because that overload resets it to
            // false for handles passed in by the caller.
            Open(new ReportFile(filename, LegacyOpenFlags.OpenReadWrite), configIni);
            OwnsHandle = true;
        }

        public void Open(IReportFile reportFile)
        {
            Open(reportFile, string.Empty);
        }

        /// <summary>
        /// A handle supplied here belongs to the caller, so Close will drop this object's lists but
        /// will not close or dispose the handle.
        /// </summary>
        public void Open(IReportFile reportFile, string configIni)
        {
            OwnsHandle = false;
            ReportFile = reportFile;

            // A null or empty name selects the report's default config.ini; any other name is
            // opened as a config file within the same report.
            if (string.IsNullOrEmpty(configIni))
            {
                ConfigIni = ReportFile.DefaultConfigIniFile;
            }
            else
            {
                ConfigIni = new ConfigIniFile(ReportFile, configIni);
            }

            AnalysisInfo = new NorletecDocumentReviewMasterInfo(ReportFile.AnalysisInfo, ReportFile, _formDefFactory);
            ChecklistInfo = new NorletecDocumentReviewMasterInfo(ReportFile.ChecklistInfo, ReportFile, _formDefFactory);

            // Both collections are cleared before ProcessConfigIni, so re-opening rebuilds the
            // items and restarts the per-moniker numbering at 1.
            _entryIndexDict.Clear();
            _items.Clear();

            ProcessConfigIni();
        }

        public void Close()
        {
            _entryIndexDict.Clear();
            _items.Clear();
            
            ConfigIni = null;

            // A caller-owned handle is left open and still referenced; only a handle created by
            // Open(string, string) is closed, disposed and cleared.
            if (ReportFile != null && OwnsHandle)
            {
                ReportFile.Close();
                ReportFile.Dispose();
                ReportFile = null;
            }
        }

        public ITagInfo GetTagInfo(FieldEle field)
        {
            // Defaults to reading the tag stream plus addendum data, with flags and formatting
            // allowed.
            return GetTagInfo(field, TagOptions.TagStream | TagOptions.AddendumData);
        }

        public ITagInfo GetTagInfo(FieldEle field, TagOptions options)
        {
            return GetTagInfo(field, options, true);
        }

        public ITagInfo GetTagInfo(FieldEle field, TagOptions options, bool allowFlagsFormatting)
        {
            return ReportFile.ReadTagInfo(field, options, allowFlagsFormatting);
        }

        /// <summary>
        /// The true argument makes any call to this overload a compile error, so only the FieldEle
        /// overloads can be used.
        /// </summary>
        [Obsolete("This overload potentially returns zero'd Flags and/or Formatting if the report file has them set to zero. The overload that takes a FieldEle is preferred.", true)]
        public ITagInfo GetTagInfo(string tagName)
        {
            return GetTagInfo(tagName, TagOptions.TagStream | TagOptions.AddendumData);
        }

        [Obsolete("This overload potentially returns zero'd Flags and/or Formatting if the report file has them set to zero. The overload that takes a FieldEle is preferred.", true)]
        public ITagInfo GetTagInfo(string tagName, TagOptions options)
        {
            return ReportFile.ReadTagInfo(tagName, options);
        }

        public ReportFontInfo GetFontInfo(int fontIndex)
        {
            // Any index at or past the end of the font table falls back to font 0; for example,
            // with 3 fonts, index 5 returns FontInfo[0].
            if (fontIndex >= ReportFile.FontInfo.Count)
            {
                return ReportFile.FontInfo[0];
            }

            return ReportFile.FontInfo[fontIndex];
        }

        public bool HasTagData(FieldEle field)
        {
            return HasTagData(field.TagName);
        }

        public bool HasTagData(string tagName)
        {
            // A tag counts as having data only when its text is neither null nor empty.
            return !(string.IsNullOrEmpty(ReportFile.ReadTagData(tagName)));
        }

        public Image GetImage(FieldEle field)
        {
            // Only redirected data is requested; the payload is cast to RedirectedImageData, so
            // any other payload type makes the cast throw.
            ITagInfo fi = GetTagInfo(field, TagOptions.RedirectedData);

            if (fi.RedirectedData != null)
            {
                return ((RedirectedImageData)fi.RedirectedData).Image;
            }

            return null;
        }

        public bool ImageExists(FieldEle field)
        {
            return (null != GetImage(field));
        }

        public bool HasRedirectedImageData(FieldEle field)
        {
            ITagInfo ti = GetTagInfo(field, TagOptions.RedirectedData);
            // The checks are ordered so each member is read only after the one before it is known
            // to be non-null, and an empty byte array still counts as no image.
            return null != ti.RedirectedData
                && null != ((RedirectedImageData)ti.RedirectedData).ImageStream
                    && null != ((RedirectedImageData)ti.RedirectedData).ImageStream.RawData
                        && ((RedirectedImageData)ti.RedirectedData).ImageStream.RawData.Length > 0;
        }

        public Image GetSketch(FieldEle field)
        {
            return GetImage(field);
        }

        public bool SketchExists(FieldEle field)
        {
            return (null != GetSketch(field));
        }

        public Stream GetAttachment(string attachmentName)
        {
            // Attachments are read from the \ATTACHMENTS\ stream folder, and their bytes are
            // wrapped in a new MemoryStream that the caller owns.
            return new MemoryStream(ReportFile.ReadStream(string.Format("\\ATTACHMENTS\\{0}", attachmentName)).RawData);
        }

        public string GetTextData(FieldEle field)
        {
            return ReportFile.ReadTagData(field.TagName);
        }

        public byte[] GetSignatureBytes(FieldEle field)
        {
            // Reads the full tag and returns the signature image bytes, or null when the tag has
            // no redirected signature or that signature has no image stream.
            ITagInfo ti = GetTagInfo(field, TagOptions.FullTag);

            if (null != ti.RedirectedData && null != ((RedirectedSignatureData)ti.RedirectedData).ImageStream)
            {
                return ((RedirectedSignatureData)ti.RedirectedData).ImageStream.RawData;
            }

            return null;
        }

        public byte[] ReadRawTagData(string streamName)
        {
            if (string.IsNullOrEmpty(streamName))
            {
                return null;
            }

            // A name without a leading backslash is treated as relative to the DATA folder: "Foo"
            // becomes "\DATA\Foo", while "\OTHER\Foo" is used as given.
            if (streamName[0] != '\\')
            {
                streamName = "\\DATA\\" + streamName;
            }

            return ReportFile.ReadAllBytes(streamName);
        }

        public FieldEle GetFieldEle(string tagname)
        {
            // Only form items are searched, in item order, and the first field whose tag name
            // matches without regard to case wins; the result is null when no form has the tag.
            return _items.OfType<IFormDocumentItem>().Select(i => i.FormDef.AllFields.FirstOrDefault(f => string.Compare(f.TagName, tagname, StringComparison.CurrentCultureIgnoreCase) == 0)).FirstOrDefault(f => f != null);
        }

        public long GetFieldLocationId(string tagname)
        {
            var docItems = _items.OfType<IFormDocumentItem>().ToArray();
            for (long i = 0; i < docItems.Count(); i++)
            {
                var f = docItems[i];
                var fieldEle = f.FormDef.AllFields.FirstOrDefault(fe => string.Compare(fe.TagName, tagname, StringComparison.CurrentCultureIgnoreCase) == 0);
                if (fieldEle != null)
                {
                    // The id packs the form-item position into bits 32 and up, then page, section
                    // and subsection into one byte each, with the field index in the low bits.
                    // Example: item 1, page 2, section 3, subsection 4, field 5 gives 0x102030405
                    // = 4328719365.
                    long entry = i<<32;
                    long page = fieldEle.PageIndex<<24;
                    long sec = fieldEle.SectionIndex<<16;
                    long subsec = fieldEle.SubSectionIndex<<8;
                    return entry + page + sec + subsec + fieldEle.FieldIndex;
                }                
            }
            // Zero is returned when no form item has the tag.
            return 0;
        }

        #endregion

        private void ProcessConfigIni()
        {
            // Tracks full entry strings already handled, so a repeated entry (compared without
            // case) or an empty one produces no item.
            IDictionary<string, object> pakEntryVisited = new Dictionary<string, object>(StringComparer.InvariantCultureIgnoreCase);
            // Counts how many times each moniker has been seen so far, starting at 0, so the
            // factory can tell apart repeated instances of the same form.
            IDictionary<string, int> formEntryVisited = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

            foreach (IPakEntry pakEntry in ConfigIni.PakEntryList)
            {
                if (!pakEntryVisited.ContainsKey(pakEntry.CompleteEntry) && !string.IsNullOrEmpty(pakEntry.CompleteEntry))
                {
                    pakEntryVisited.Add(pakEntry.CompleteEntry, null);
                    // instIndex is 1-based and monikerIndex is 0-based. For entries A, B, A they
                    // come out as (1,0), (1,0), (2,1).
                    int instIndex = GetEntryIndex(pakEntry);
                    int monikerIndex = 0;
                    if (formEntryVisited.ContainsKey(pakEntry.Moniker))
                    {
                        monikerIndex = formEntryVisited[pakEntry.Moniker] = formEntryVisited[pakEntry.Moniker] + 1;
                    }
                    else
                    {
                        monikerIndex = formEntryVisited[pakEntry.Moniker] = 0;
                    }

                    // An entry that is flagged both as a form and as an attachment yields two
                    // items.
                    if (pakEntry.IsForm)
                    {
                        FormDefinition formDef = _formDefFactory.GetFormDefinition(pakEntry.Moniker, monikerIndex);
                        if (null == formDef)
                        {
                            _items.Add(new MissingFormDocumentItem(this, pakEntry, instIndex, "Unable to get Form Definition."));
                        }
                        else
                        {
                            // If building a form item throws, a MissingFormDocumentItem carrying
                            // the exception message takes its place, so one bad entry does not
                            // stop the remaining entries.
                            try
                            {
                                _items.Add(new FormDocumentItem(this, pakEntry, instIndex, formDef));
                            }
                            catch (IndexOutOfRangeException ioe)
                            {
                                _items.Add(new MissingFormDocumentItem(this, pakEntry, instIndex, string.Format("Index out of range exception. Possible corrupt config entry for entry '{0}', message: {1}", pakEntry.Moniker, ioe.Message)));
                            }
                            catch (Exception e)
                            {
                                _items.Add(new MissingFormDocumentItem(this, pakEntry, instIndex, string.Format("Unhandled exception, message: {0}", e.Message)));
                            }
                        }
                    }

                    if (pakEntry.IsAttachment)
                    {
                        _items.Add(new AttachmentDocumentItem(this, pakEntry, instIndex));
                    }
                }
            }

            // The review-results item, when present, is always added after every config entry,
            // under a synthetic entry with an empty second argument.
            if (AnalysisInfo.HasResults)
            {
                _items.Add(new ReviewMasterResultsDocumentItem(this, new PakEntry("Review Master Results", string.Empty)));
            }
        }

        /// <summary>
        /// Returns a 1-based occurrence count per moniker: the first time a moniker is seen gives
        /// 1, the next gives 2, and so on until the next Open clears the dictionary.
        /// </summary>
        private int GetEntryIndex(IPakEntry entry)
        {
            int index = 1;
            if (_entryIndexDict.ContainsKey(entry.Moniker))
            {
                index = _entryIndexDict[entry.Moniker] = _entryIndexDict[entry.Moniker] + 1;
            }
            else
            {
                _entryIndexDict[entry.Moniker] = index;
            }
            return index;
        }
    }
}
