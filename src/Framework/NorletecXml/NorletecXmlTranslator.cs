/*
 * Translates appraisal data in both directions between an XML document model and a report file of
 * storages and tag streams. ToNorletec loads or reuses a NorletecXmlDocument, opens the report
 * file, optionally builds a fresh config, and sends each form element to three handlers in turn:
 * replicated photo/map forms, other replicated forms, then non-replicated forms. The first handler
 * that returns true claims the form. Every handler registers the form in the config and writes
 * tags through WriteTagElements and WriteTagElement, which resolves image redirectors, builds the
 * tag data path, and writes values, addenda and photo page titles. FromNorletec walks the ORDER
 * and DATA storages, builds form, section and tag elements, and turns image tags into GUID-keyed
 * attachments. _document, _reportFile, _configIniGenerator, Options and _messages are instance
 * state reset by each call, so concurrent calls on one instance overwrite each other.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml.Linq;
using NORLETEC.Framework.NorletecXml.Models;
using NORLETEC.Framework.Forms.Sky;
using NORLETEC.Framework.Tags;
using NORLETEC.Framework.FileSystem;
using NORLETEC.Framework.SOA;
using NORLETEC.Framework.ReportUtils;

namespace NORLETEC.Framework.NorletecXml
{
    internal class NorletecXmlTranslator : INorletecXmlTranslator
    {
        /// <summary>
        /// Path inside the report file that is handed to NorletecXmlTagList; its "tags" section is
        /// erased at the start of every import, before any form writes to it.
        /// </summary>
        public const string TagListPath = @"\TRACKING\ACIXMLIMPORT.INI";

        private readonly INorletecXmlFormNameToFormIdResolver _formIdResolver;
        /// <summary>
        /// Cleared at the start of each ToNorletec and FromNorletec call, so it holds only the
        /// messages of the latest translation.
        /// </summary>
        private readonly List<StatusMessage> _messages;
        /// <summary>
        /// ToNorletec sets this from the XML file unless the Document property already set it, and
        /// always resets it to null on exit; FromNorletec creates a new one and leaves it set.
        /// </summary>
        private NorletecXmlDocument _document;
        /// <summary>
        /// Assigned by the using statements in ToNorletec and FromNorletec, so it is only usable
        /// while a translation is running.
        /// </summary>
        private IReportFile _reportFile;
        private IConfigIniGenerator _configIniGenerator;

        /// <summary>
        /// Matches an upper-cased data path such as \DATA\PHOTO1PAGE2\PHOTO_PAGE_TITLE.2, anchored
        /// at both ends; WriteTagElement tests it after writing a value.
        /// </summary>
        public Regex PageTitleRegex = new Regex(@"^\\DATA\\PHOTO\d+PAGE\d+\\PHOTO_PAGE_TITLE.\d+$");
        /// <summary>
        /// Swaps only the trailing title tag, so the same page path can be rewritten with titles .1
        /// to .3.
        /// </summary>
        public Regex PageTitleReplaceRegex = new Regex(@"PHOTO_PAGE_TITLE.\d+$");

        public NorletecXmlTranslator(IFormDefinitionFactory formDefinitionFactory, INorletecXmlFormNameToFormIdResolver formIdResolver)
        {
            _formIdResolver = formIdResolver;
            FormDefinitionFactory = formDefinitionFactory;
            _messages = new List<StatusMessage>();
        }

        public IFormDefinitionFactory FormDefinitionFactory
        {
            get;
            set;
        }

        /// <summary>
        /// Set from the argument at the start of each translation; the handlers and WriteTagElement
        /// read this rather than the parameter they are passed.
        /// </summary>
        public NorletecXmlTranslatorOptions Options
        {
            get;
            private set;
        }

        public IEnumerable<StatusMessage> Messages
        {
            get { return _messages; }
        }

        private void AddErrorMessage(string format, params object[] args)
        {
            AddMessage(StatusSeverity.Error, null, format, args);
        }

        /// <summary>
        /// string.Format throws if the placeholders in format refer to more arguments than args
        /// supplies.
        /// </summary>
        private void AddMessage(StatusSeverity severity, Exception ex, string format, params object[] args)
        {
            _messages.Add(new StatusMessage()
            {
                Severity = severity,
                Text = string.Format(format, args),
                Exception = ex
            });
        }

        #region NorletecXml To Norletec

        /// <summary>
        /// The report path is the XML path with its extension swapped, so data.xml becomes
        /// data.norletec in the same folder.
        /// </summary>
        public NorletecXmlTranslatorResult ToNorletec(string norletecXmlFilename, NorletecXmlTranslatorOptions options)
        {
            var norletecFilename = Path.ChangeExtension(norletecXmlFilename, ".norletec");
            return ToNorletec(norletecXmlFilename, norletecFilename, options);
        }

        /// <summary>
        /// Returns success false and an elapsed time of 0 when any exception reaches the outer
        /// catch; elapsed time is the Environment.TickCount difference in milliseconds.
        /// </summary>
        public NorletecXmlTranslatorResult ToNorletec(string norletecXmlFilename, string norletecFilename, NorletecXmlTranslatorOptions options)
        {
            var success = false;
            var elapsedTime = 0;

            Options = options;
            _messages.Clear();
            try
            {
                var ticksStart = Environment.TickCount;

                // A document assigned earlier through Document is used and the file argument is
                // then ignored. It is dropped when the import ends, so the next call reads its file.
                if (this._document == null)
                {
                    _document = NorletecXmlDocumentFactory.FromNorletecXmlFile(norletecXmlFilename);
                }

                // Without overwrite the existing report file is opened read/write and merged into;
                // with overwrite it is created anew.
                var norletecFileMode = LegacyOpenFlags.OpenReadWrite;
                if (options.OverwriteNorletecFile)
                {
                    norletecFileMode = LegacyOpenFlags.CreateReadWrite | LegacyOpenFlags.CreateAsRPD;
                }

                using ( _reportFile = new ReportFile(norletecFilename, norletecFileMode))
                {

                    var tagList = new NorletecXmlTagList(_reportFile, TagListPath);
                    tagList.EraseSection("tags");
                    _configIniGenerator = new ConfigIniGenerator(FormDefinitionFactory, _reportFile.DefaultConfigIniFile);
                    // A new config is built only for a new file, with the document's primary form
                    // used both as main and primary form; otherwise forms are added to the
                    // existing config.
                    if (options.OverwriteNorletecFile)
                    {
                        var iniOptions = new ConfigIniGenerationOptions
                        {
                            MainForm = _document.Appraisal.Configuration.PrimaryForm,
                            Primary = _document.Appraisal.Configuration.PrimaryForm,
                            PakName = "Default"
                        };
                        _configIniGenerator.CreateNew(iniOptions);
                    }

                    foreach (var formElement in _document.Appraisal.Data.Forms)
                    {
                        var formId = string.Empty;
                        // A resolver failure whose message starts with the given text is logged as
                        // Info and skips only this form; any other exception is rethrown, aborts
                        // the whole import and leaves success false.
                        try
                        {
                            formId = _formIdResolver.GetFormId(formElement);
                        } catch (Exception ex)
                        {
                            if (ex.Message.StartsWith("unable to resolve form id for NORLETEC Xml form name"))
                            {
                                AddMessage(StatusSeverity.Info, ex, "Unhandled exception occured translating Xml to Norletec. Message: '{0}'", ex.Message);
                                continue;
                            }
                            else
                            {
                                throw;
                            }
                        }
                        
                        // A form with an empty id is skipped without a message.
                        if (string.IsNullOrEmpty(formId))
                        {
                            continue;
                        }

                        // Tags are listed in the tag list before the definition check, so forms
                        // without a definition still appear there.
                        tagList.WriteTags(formElement);
                        var form = FormDefinitionFactory.GetFormDefinition(formId);
                        if (form == null)
                        {
                            AddErrorMessage("Unable to get form definition for form id: '{0}'.", formId);
                            continue;
                        }

                        // Order matters: the photo handler rejects forms that are not replicated
                        // photo or map forms, the supplemental handler rejects other
                        // non-replicated forms and photo/map forms, and the normal handler rejects
                        // replicated ones; a form no handler accepts is skipped silently.
                        if (ToNORLETECExtraPhotoPagesHandler(formElement, formId, options)) continue;
                        if (ToNORLETECExtraSupplementalPagesHandler(formElement, formId, options)) continue;
                        if (ToNORLETECNormalFormHandler(formElement, formId, options)) continue;
                    }

                    // Saved inside the using block so the config is written before the report file
                    // is disposed.
                    if (_reportFile.DefaultConfigIniFile.Dirty)
                        _reportFile.DefaultConfigIniFile.Save();
                }

                // Reached only when the using block completes, so a failure while saving or
                // disposing also leaves success false.
                success = true;
                elapsedTime = Environment.TickCount - ticksStart;
            }

            catch (Exception ex)
            {
                AddMessage(StatusSeverity.Error, ex, "Unhandled exception occured translating Xml to Norletec. Message: '{0}', Stack: {1}", ex.Message, ex.StackTrace);
            }

            // Cleared on both success and failure, so a document assigned through Document is used
            // by one import only.
            _document = null;
            return new NorletecXmlTranslatorResult(success, Messages, elapsedTime);
        }

        /// <summary>
        /// Accepts only replicated photo or map forms; returns false otherwise so the next handler
        /// can try.
        /// </summary>
        private bool ToNORLETECExtraPhotoPagesHandler(NorletecXmlFormElement formElement, string formId, NorletecXmlTranslatorOptions options)
        {
            int formInstance = NorletecXmlFormIdMap.GetFormInstance(formElement.Name);
            // The factory counts instances from 0; formInstance counts from 1.
            FormDefinition form = FormDefinitionFactory.GetFormDefinition(formId, formInstance - 1);
            if (form == null) return false;
            if (!form.Info.IsReplicated || (!form.IsPhotoForm && !form.IsMapForm)) return false;

            // Get the next form instance to use if the new extra photo form will be added
            if (options.XmlImportExtraPhotosAreAdded)
            {
                // With this option the instance comes from the existing pak entries instead of the
                // form name, so imported pages are added after those already in the file.
                formInstance = NorletecXmlFormIdMap.GetNextReplicatedFormInstance(formElement.Name, _reportFile.DefaultConfigIniFile.PakEntryList);
                form = FormDefinitionFactory.GetFormDefinition(formId, formInstance - 1);
                if (form == null) return false;
            }

            // Add form to config
            _configIniGenerator.AddForm(formId, formInstance);

            // Write XML tags to NORLETEC
            WriteTagElements(form, formElement, formElement.Name, formInstance, string.Empty, 0, false);

            // Write each section to norletec
            foreach (NorletecXmlSectionElement section in formElement.Sections)
            {
                WriteSectionElement(form, section, formElement.Name, formInstance);
            }

            return true;
        }

        /// <summary>
        /// Accepts replicated forms that are neither photo nor map forms; unlike the photo handler
        /// it passes formInstance to the factory without subtracting 1.
        /// </summary>
        private bool ToNORLETECExtraSupplementalPagesHandler(NorletecXmlFormElement formElement, string formId, NorletecXmlTranslatorOptions options)
        {
            int formInstance = NorletecXmlFormIdMap.GetFormInstance(formElement.Name);
            FormDefinition form = FormDefinitionFactory.GetFormDefinition(formId, formInstance);
            if (form == null) return false;
            if (!form.Info.IsReplicated || (form.IsPhotoForm || form.IsMapForm)) return false;
            
            // customFormNum fixes the instance used for form-level tags, while formGroupInstance
            // advances as numbered sections are written.
            int customFormNum = 1;
            int formGroupInstance = 1;
            // Get the next form instance to use if the new extra page form will be added
            if (options.XmlImportExtraSupplementalFormsAreAdded)
            {
                // The group name is the second entry of the parsed command line with %NUM% set to
                // 1; a command line with fewer than two entries throws here and aborts the whole
                // import through the outer catch.
                var formGroup      = form.Info.ParsedCommandLine[1].Replace("%NUM%", "1");
                formGroupInstance  = NorletecXmlFormIdMap.GetNextReplicatedFormGroupInstance(formElement.Name, formGroup, _reportFile.DefaultConfigIniFile.PakEntryList);
                customFormNum      = formGroupInstance;
                form = FormDefinitionFactory.GetFormDefinition(formId, formGroupInstance);
                if (form == null) return false;
            }

            // Add form to config            
            _configIniGenerator.AddForm(formId, customFormNum);

            // Write XML tags to NORLETEC
            WriteTagElements(form, formElement, formElement.Name, customFormNum, string.Empty, 0, false);

            // Write each section to norletec
            foreach (NorletecXmlSectionElement section in formElement.Sections)
            {
                // Each section is written with the current group instance; a section whose name
                // ends in an underscore and digits, such as PAGE_2, then registers that instance
                // and moves on. Example: starting at 3 with sections PAGE_1 and PAGE_2, PAGE_1
                // goes to instance 3, then PAGE_2 to 4, and the counter ends at 5.
                WriteSectionElement(form,   section, formElement.Name,  formGroupInstance);
                if (Regex.IsMatch(section.Name, @"_\d+$"))
                {
                    _configIniGenerator.AddForm(formId, formGroupInstance);
                    ++formGroupInstance;
                }
            }

            return true;
        }

        /// <summary>
        /// Accepts only non-replicated forms and writes form-level tags before section tags.
        /// </summary>
        private bool ToNORLETECNormalFormHandler(NorletecXmlFormElement formElement, string formId, NorletecXmlTranslatorOptions options)
        {
            int formInstance = NorletecXmlFormIdMap.GetFormInstance(formElement.Name);
            FormDefinition form = FormDefinitionFactory.GetFormDefinition(formId, formInstance);
            if (form == null) return false;
            if (form.Info.IsReplicated) return false;

            //add form to config
            _configIniGenerator.AddForm(formId, formInstance);
            WriteTagElements(form, formElement, formElement.Name, formInstance, string.Empty, 0, false);

            #region READ DESCR
            // The extra comps form is added only when more than 15 sections have type "salescomp":
            // 16 sections add it, 15 do not.
            if (Options.XmlImportAddAddtionalCompsForm)
            {
                int numComps = 15;
                var totalSalesSections = formElement.Sections.Count(s => "salescomp" == s.Type);
                if (numComps < totalSalesSections)
                    _configIniGenerator.AddForm("SFR_05_Comps"); //add the add'l comps add'l form
            }
            #endregion

            #region process sections
            foreach (NorletecXmlSectionElement section in formElement.Sections)
            {
                WriteSectionElement(form, section, formElement.Name, formInstance);
            }
            #endregion

            return true;
        }

        /// <summary>
        /// A section named UAD in any case is written with an empty group name and the UAD flag,
        /// which its subsections inherit; other sections use their own name and number as group
        /// name and iteration.
        /// </summary>
        private void WriteSectionElement(FormDefinition formDef, NorletecXmlSectionElement sectionElement, string formName, int formInstance)
        {
            bool isUad = (0 == string.Compare("UAD", sectionElement.Name, StringComparison.InvariantCultureIgnoreCase));
            WriteTagElements(formDef, sectionElement, formName, formInstance, isUad ? string.Empty : sectionElement.Name, sectionElement.Number, isUad);

            foreach (NorletecXmlSubSectionElement sub in sectionElement.SubSections)
            {
                WriteTagElements(formDef, sub, formName, formInstance, sub.Name, sub.Number, isUad);
            }
        }

        private void WriteTagElements(FormDefinition formDef, NorletecXmlElementWithTags elementWithTags, string formName, int formInstance, string sectionName, int groupNum, bool isUad)
        {
            foreach (NorletecXmlTagElement tag in elementWithTags.Tags)
            {
                // write regular tags to quote file
                WriteTagElement(formDef, tag, formName, formInstance, sectionName, groupNum, isUad);
            }
        }

        /// <summary>
        /// Returns the number after the last dot, so "PHOTO.3" gives 3; a name without a dot throws
        /// ArgumentException, and a non-numeric suffix makes int.Parse throw FormatException.
        /// WriteTagElement catches both as warnings.
        /// </summary>
        private int GetTagInstance(string tagName)
        {
            var lastIndex = tagName.LastIndexOf('.');
            if (-1 != lastIndex)
            {
                var val = tagName.Substring(lastIndex + 1);
                return int.Parse(val);
            }
            throw new ArgumentException("tag name is in improper format to get tag instance.");
        }

        /// <summary>
        /// True only when the stored tag has non-empty raw data; it is used for image paths and
        /// sketch drawing paths alike.
        /// </summary>
        private bool ImageExists(string imagePath)
        {
            var readTag = _reportFile.ReadTagInfo(imagePath, TagOptions.FullTag);
            if (null == readTag.DataStream.RawData || readTag.DataStream.RawData.Length == 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Writes one XML tag into the report file. Redirector tags first copy their attachment
        /// image and thumbnail under \IMAGES or \DRAWINGS and change the value to the storage name.
        /// The tag path is then built from form, group and tag name, with instance fixes for
        /// replicated forms. Any exception is logged as a warning and only this tag is lost.
        /// </summary>
        private void WriteTagElement(FormDefinition formDef, NorletecXmlTagElement tagElement, string formName, int formInstance, string groupName, int compNum, bool isUad)
        {
            var tagValue = tagElement.Value == null ? string.Empty : tagElement.Value;
            var flags = FieldFlags.Invalid;
            var fmt = FieldFormat.Invalid;
            try
            {
                //get the field format
                var field = formDef.AllFields.FirstOrDefault(f => f.TagName.EndsWith(tagElement.Name, StringComparison.InvariantCultureIgnoreCase));
                // The field is the first one whose tag name ends with the element name, ignoring
                // case; without a match, flags and format stay Invalid when the value is written.
                if (field != null)
                {
                    flags = field.Flags;
                    fmt = field.Format;
                }

                if (tagElement.IsRedirector)
                {
                    #region HANDLE REDIRECTORS
                    // The redirector number is the tag instance plus the form's redirector offset.
                    // Example: tag "IMAGE.2" with offset 5 gives 7, and command-line entry 7, such
                    // as "X%NUM%", becomes "X2" for form instance 2.
                    if (0 >= formInstance) formInstance = NorletecXmlFormIdMap.GetFormInstance(formName);
                    int redirTableOffset = NorletecXmlFormIdMap.GetRedirectorOffset(formName);
                    var tagInstance = GetTagInstance(tagElement.Name);

                    // In a PHOTO_n group, n replaces the tag instance; int.TryParse sets it to 0
                    // if the suffix is not a number.
                    const string pattern = @"PHOTO_(?<num>\d[\d]*)";
                    var regEx = new Regex(pattern, RegexOptions.IgnoreCase);
                    if (regEx.IsMatch(groupName))
                    {
                        int.TryParse(groupName.Substring(groupName.LastIndexOf("_") + 1), out tagInstance);
                    }

                    // If the number is past the end of the command line, the tag value stays the
                    // XML value and the image paths are built from it.
                    var redirNum = tagInstance + redirTableOffset;
                    if (redirNum < formDef.Info.ParsedCommandLine.Length)
                    {
                        tagValue = formDef.Info.ParsedCommandLine[redirNum].Replace("%NUM%", formInstance.ToString());
                    }
                    var imagePath = string.Format(@"\IMAGES\{0}\IMAGE", tagValue);
                    var thumbPath = string.Format(@"\IMAGES\{0}\THUMBNAIL", tagValue);

                    if (tagElement.RedirectedElment != null && tagElement.RedirectedElment is NorletecXmlAttachmentElement)
                    {
                        var attachmentElement = (NorletecXmlAttachmentElement)tagElement.RedirectedElment;
                        var imageAttachmentElement = attachmentElement.Images.FirstOrDefault();
                        // For the SKETCH form the image path, the image chosen and the tag value
                        // are replaced, and the thumbnail path is set to null so no thumbnail is
                        // written.
                        if ("SKETCH" == formDef.Info.FormId.ToUpper())
                        {
                            WriteSketch(ref tagElement, ref attachmentElement, ref imageAttachmentElement, ref tagValue, ref imagePath, ref thumbPath);
                        }
                        if (imageAttachmentElement != null)
                        {
                            // With unique-items-only, an image already in the file makes the
                            // method return before writing the tag value as well.
                            if (Options.XmlImportUniqueItemsOnly)
                            {
                                if (ImageExists(imagePath))
                                {
                                    return;
                                }
                            }

                            _reportFile.WriteAllBytes(imagePath, imageAttachmentElement.Binary.Bytes);
                        }
                        if (thumbPath != null && attachmentElement.Thumbnail.Binary != null && attachmentElement.Thumbnail.Binary.Bytes != null)
                        {
                            _reportFile.WriteAllBytes(thumbPath, attachmentElement.Thumbnail.Binary.Bytes);

                        }
                    }
                    #endregion
                }
                // GroupIteration is set only for group types that support iteration; otherwise the
                // section number is not used.
                var tagNameDescr = new TagNameDescriptor();
                tagNameDescr.FormName = formName;
                tagNameDescr.GroupName = groupName;
                if (TagNameDescriptor.FormGroupTypeSupportsIteration(tagNameDescr.GroupType))
                    tagNameDescr.GroupIteration = compNum;
                tagNameDescr.TagName = tagElement.Name;
                tagNameDescr.IsUAD = isUad;
                // For replicated forms the form name takes the target instance unless the group is
                // a PAGE_ group, and the group and tag names are rewritten for that instance too.
                if (formDef.Info.IsReplicated)
                {
                    if (!groupName.StartsWith("PAGE_", StringComparison.CurrentCultureIgnoreCase))
                    {
                        tagNameDescr.FormName = NorletecXmlFormIdMap.ChangeFormInstance(formName, formInstance);
                    }
                    tagNameDescr.GroupName = NorletecXmlFormIdMap.ChangeFormGroupInstance(formName, groupName, formInstance);
                    tagNameDescr.TagName = NorletecXmlFormIdMap.FixReplicatedTag(formName, tagElement.Name, formInstance);
                }

                // Apex - Order should use public group
                if (string.Compare(formName, "ORDER", StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    tagNameDescr.GroupType = FormGroup.Order;
                }

                // Upper-cased here; PageTitleRegex and the matching in WriteAddednum both see this
                // upper-case form.
                var tagDataPath = tagNameDescr.FullTagDataPath.ToUpper();

                var oldtagValue = _reportFile.ReadTagData(tagDataPath);
                // An existing non-empty value is kept, and the addendum and page-title writes are
                // skipped as well.
                if (Options.XmlImportUniqueItemsOnly)
                {
                    if (!string.IsNullOrEmpty(oldtagValue))
                    {
                        return;
                    }
                }

                #region ADDENDUM DATA
                // Add addendum support.
                WriteAddednum(ref formName, ref tagDataPath, ref tagValue);
                #endregion

                // The value is trimmed only when written; the untrimmed value was used for the
                // redirector and sketch paths.
                _reportFile.WriteTagData(tagDataPath, tagValue.Trim(), flags, fmt);

                //this is a photo page title so we have some additional work to do

                if (!PageTitleRegex.IsMatch(tagDataPath)) return;

                // A photo page title is copied to titles .1 to .3 of the same page, including the
                // one just written; for ...\PHOTO_PAGE_TITLE.2 all three are written.
                for (var i = 1; i <= 3; i++)
                {
                    _reportFile.WriteTagData(PageTitleReplaceRegex.Replace(tagDataPath, "PHOTO_PAGE_TITLE." + i), tagValue.Trim(), flags, fmt);
                }

            }
            catch (Exception ex)
            {
                // A warning rather than an error, so one bad tag does not set success to false.
                AddMessage(StatusSeverity.Warning, ex, "Unhandled exception occured translating Xml to Norletec. Message: '{0}'", ex.Message);
            }

        }

        /// <summary>
        /// Picks the sketch image by the numeric suffix of the tag name, maps the sketch format to
        /// a drawing name, stores the vector drawing once, and points the image at \DRAWINGS\WMF.
        /// Example: format "ApexV6" and tag suffix 2 give tag value eServices.ApexV6.Sketch.2,
        /// drawing \DRAWINGS\eServices.ApexV6.Sketch.1 and image path
        /// \DRAWINGS\WMF\ESERVICES.APEXV6.SKETCH.2.
        /// </summary>
        public void WriteSketch(ref NorletecXmlTagElement tagElement, ref NorletecXmlAttachmentElement attachmentElement, ref NorletecXmlImageAttachmentElement imageAttachmentElement, ref string tagValue, ref string imagePath, ref string thumbPath)
        {

            var sketchFileId = 0;
            // A non-numeric suffix returns with every ref argument unchanged, so the caller writes
            // the first image to the \IMAGES path.
            if (!int.TryParse(tagElement.Name.Substring(tagElement.Name.LastIndexOf(".", StringComparison.InvariantCulture) + 1), out sketchFileId))
            {
                return;
            }

            // The image may become null here when no image has that id; the caller then writes no
            // image.
            imageAttachmentElement = attachmentElement.Images.FirstOrDefault(i => i.Id == sketchFileId);

            if (attachmentElement.Sketch != null)
            {
                var vectorFile = string.Empty;

                // Formats are matched upper-cased; an unknown format leaves vectorFile empty, so
                // no drawing is written and the tag value becomes the tag name.
                switch (attachmentElement.Sketch.Format.ToUpper())
                {
                    case "NORLETEC SKETCH":
                        vectorFile = "eServices.NORLETEC Sketch.Sketch.1";
                        tagValue = string.Format("eServices.NORLETEC Sketch.Sketch.{0}", sketchFileId);
                        break;

                    case "APEX 3":
                        vectorFile = "eServices.Apex 3.Sketch.1";
                        tagValue = string.Format("eServices.Apex 3.Sketch.{0}", sketchFileId);
                        break;

                    case "APEXV5":
                        vectorFile = "eServices.ApexV5.Sketch.1";
                        tagValue = string.Format("eServices.ApexV5.Sketch.{0}", sketchFileId);
                        break;
                    case "APEXV6":
                        vectorFile = "eServices.ApexV6.Sketch.1";
                        tagValue = string.Format("eServices.ApexV6.Sketch.{0}", sketchFileId);
                        break;
                    case "APEX MEDINA":
                        vectorFile = "eServices.Apex Medina.Sketch.1";
                        tagValue = string.Format("eServices.Apex Medina.Sketch.{0}", sketchFileId);
                        break;
                    case "WINSKETCH":
                        vectorFile = "WINSKETCH.1";
                        tagValue = string.Format("WINSKETCH.{0}", sketchFileId);
                        break;
                    default:
                        tagValue = tagElement.Name;
                        break;
                }

                // The drawing is written only if that path has no data yet, so later sketches of
                // the same format keep the first drawing.
                if (!string.IsNullOrEmpty(vectorFile))
                {
                    var sketchPath = string.Format(@"\DRAWINGS\{0}", vectorFile);

                    if (!ImageExists(sketchPath))
                    {
                        _reportFile.WriteAllBytes(sketchPath, attachmentElement.Sketch.Binary.Bytes);
                    }
                }
            }
            else
            {
                tagValue = tagElement.Name;
            }

            // A null thumbnail path makes the caller skip the thumbnail write.
            imagePath = string.Format(@"\DRAWINGS\WMF\{0}", tagValue.ToUpper());
            thumbPath = null;
        }

        /// <summary>
        /// Looks through the forms whose name equals formName exactly, and the tags directly under
        /// their sections, for a tag whose name ends the path, whose section name occurs in it and
        /// that has an addendum element. These comparisons are case-sensitive against the
        /// upper-cased path. A match replaces tagValue with the tag's trimmed value and stores
        /// heading and body as RTF addendum data.
        /// </summary>
        public void WriteAddednum(ref string formName, ref string tag, ref string tagValue)
        {

            // Setting Text on the RichTextBox and then reading Rtf converts plain text to RTF; one
            // box is reused for every match and disposed at the end.
            using (var box = new RichTextBox())
                foreach (var form in _document.Appraisal.Data.Forms)
                {
                    if (form.Name != formName) continue;

                    foreach (var sectionElement in form.Sections)
                    {
                        foreach (var tagElt in sectionElement.Tags)
                        {
                            if (!tag.EndsWith(tagElt.Name) || !tag.Contains(tagElt.Section) ||
                                !tagElt.XmlElement.Descendants("addendum").Any()) continue;

                            tagValue = (tagElt.Value ?? "").Trim();

                            var headerRtf = string.Empty;
                            if (tagElt.XmlElement.Descendants("heading").Any())
                            {
                                box.Text = tagElt.XmlElement.Descendants("heading").First().Value.Trim();
                                headerRtf = box.Rtf;
                            }

                            var bodyRtf = string.Empty;
                            if (tagElt.XmlElement.Descendants("body").Any())
                            {
                                box.Text = tagElt.XmlElement.Descendants("body").First().Value.Trim();
                                bodyRtf = box.Rtf;
                            }

                            _reportFile.WriteTagInfo(tag, new TagInfo
                                                          {
                                                              AddendumData = new AddendumData(headerRtf, bodyRtf)
                                                          }, TagOptions.AddendumData);
                            // Only the first match in a section is used, but later sections are
                            // still searched, so a later match overwrites tagValue again.
                            break;
                        }
                    }
                }
        }

        

        #endregion

        #region NORLETEC to NorletecXml

        public NorletecXmlTranslatorResult FromNorletec(string norletecFilename, NorletecXmlTranslatorOptions options)
        {
            var norletecXmlFilename = Path.ChangeExtension(norletecFilename, ".xml");
            return FromNorletec(norletecFilename, norletecXmlFilename, options);
        }

        /// <summary>
        /// Builds a new XML document from the report file and saves it after the file is closed. On
        /// failure success is false, no file may have been saved, and the result still carries the
        /// XML path.
        /// </summary>
        public NorletecXmlTranslatorResult FromNorletec(string norletecFilename, string norletecXmlFilename, NorletecXmlTranslatorOptions options)
        {
            var success = false;
            int elapsedTime = 0;

            Options = options;
            _messages.Clear();
            try
            {
                var ticksStart = Environment.TickCount;

                _document = NorletecXmlDocumentFactory.CreateNorletecXmlFile();

                using ( _reportFile = new ReportFile(norletecFilename, LegacyOpenFlags.OpenReadWrite))
                {
                    // The primary form in the XML is the main form of the report file's config.
                    _document.Appraisal.Configuration.PrimaryForm = _reportFile.DefaultConfigIniFile.MainForm;

                    //process app.data.forms
                    if (_reportFile.ChDir("ORDER"))
                    {
                        AddFormElement("ORDER");   //this handles the order form info
                        _reportFile.ChDir(@"\");
                    }

                    // ORDER is read first as a non-primary form; then each DATA storage becomes a
                    // form, marked primary when its name equals the main form, ignoring case.
                    if (_reportFile.ChDir("DATA"))
                    {
                        var subFolders = _reportFile.GetStorageNames(".");
                        foreach (var folder in subFolders)
                        {
                            _reportFile.ChDir(folder);
                            // Each form is read with the current directory set to its storage,
                            // because AddFormElement reads streams and storages relative to ".".
                            var isMainForm = 0 == string.Compare(_reportFile.DefaultConfigIniFile.MainForm, folder, StringComparison.OrdinalIgnoreCase);
                            AddFormElement(folder, isMainForm);
                            _reportFile.ChDir("..");
                        }
                        _reportFile.ChDir(@"\");
                    }
                }

                //save xml document
                _document.Save(norletecXmlFilename);

                // Set only after the XML save succeeds.
                success = true;

                elapsedTime = Environment.TickCount - ticksStart;
            }
            catch (Exception ex)
            {
                AddMessage(StatusSeverity.Error, ex, "Unhandled exception occured translating Norletec to Xml. Message: '{0}'", ex.Message);
            }

            return new NorletecXmlTranslatorResult(success, Messages, elapsedTime, norletecXmlFilename);
        }

        private void AddFormElement(string formName)
        {
            AddFormElement(formName, false);
        }

        /// <summary>
        /// Form names are lower-cased; streams in the current directory become form-level tags and
        /// each storage becomes a section.
        /// </summary>
        private void AddFormElement(string formName, bool isPrimary)
        {
            var formElement = _document.Appraisal.Data.AddForm(formName.ToLower(), isPrimary);

            //process tags
            var tags = _reportFile.GetStreamNames(".");
            AddTags(formElement, tags);

            //proccess storage elements

            var xmlSections = _reportFile.GetStorageNames(".");
            foreach (var xmlSection in xmlSections)
            {
                AddSectionElement(formElement, xmlSection);
            }
        }

        /// <summary>
        /// Section type and number come from the storage name. Only streams directly inside the
        /// section are read; nested storages are not visited.
        /// </summary>
        private void AddSectionElement(NorletecXmlFormElement formElement, string sectionName)
        {
            string type;
            int number;
            NorletecXmlSectionInfoMap.GetSectionTypeAndNumber(sectionName, out type, out number);
            var sectionElement = formElement.AddSection(sectionName, number, type);

            try
            {
                _reportFile.ChDir(sectionName);

                var tags = _reportFile.GetStreamNames(".");
                AddTags(sectionElement, tags);
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // Returning to the parent in finally keeps the directory right for the next
                // section even when reading fails.
                _reportFile.ChDir(@"..");
            }
        }


        /// <summary>
        /// Tags with empty data are not added. Image-flagged tags with data become attachments: the
        /// stored value names the \IMAGES storage, and the tag value becomes a relative XPath to
        /// the attachment with a new GUID key.
        /// </summary>
        private void AddTags(NorletecXmlElementWithTags elementWithTags, string[] tags)
        {
            foreach (var tag in tags)
            {
                var stream = _reportFile.ReadStream(tag);

                var tagData = stream.TagData;

                var flags = (FieldFlags)stream.Flags;
                var isAttach = flags.IsAnyImage();
                if (isAttach && tagData.Length > 0)
                {
                    var keyStr = Guid.NewGuid().ToString();

                    var attachType = GetAttachType(flags);
                    var label = string.Empty;
                    AddAttachment(tagData, attachType, label, keyStr);
                    tagData = string.Format(@"../../../attachments/attachment[@key='{0}']", keyStr);
                }

                if (!string.IsNullOrEmpty(tagData))
                    elementWithTags.AddTag(tag, tagData);
            }
        }

        /// <summary>
        /// Adds the IMAGE stream as the attachment image and the THUMBNAIL stream as its thumbnail,
        /// each only when non-empty, and every other stream in the same storage with non-empty data
        /// as an image data tag.
        /// </summary>
        private void AddAttachment(string baseName, string attachType, string label, string key)
        {
            var attachment = _document.Appraisal.Attachments.AddAttachment(attachType, label, key);

            string format = string.Empty;

            string imageBase64;
            string thumbnailBase64 = string.Empty;
            // The format is always empty.
            ReadImagesData(string.Format(@"\IMAGES\{0}\IMAGE", baseName), out format, out imageBase64);
            if (imageBase64.Length > 0)
                attachment.AddImage(format, imageBase64);

            ReadImagesData(string.Format(@"\IMAGES\{0}\THUMBNAIL", baseName), out format, out thumbnailBase64);

            if (thumbnailBase64.Length > 0)
            {
                attachment.Thumbnail.Binary.Format = format;
                attachment.Thumbnail.Binary.Value = thumbnailBase64;
            }

            // get attachment image data
            var currentDirectory = _reportFile.CWD;

            //read all of the imageData
            var imageData = _reportFile.GetStreamNames(string.Format(@"\IMAGES\{0}", baseName)).Where(t => string.Compare(t, "IMAGE", StringComparison.OrdinalIgnoreCase) != 0 && string.Compare(t, "THUMBNAIL", StringComparison.OrdinalIgnoreCase) != 0).ToArray();
            // Restoring the saved working directory keeps the relative ChDir calls of
            // AddSectionElement and FromNorletec pointing at the right storage.
            foreach (var imageField in imageData)
            {
                var base64Data = _reportFile.ReadTagData(string.Format(@"\IMAGES\{0}\{1}", baseName, imageField));
                if (!string.IsNullOrEmpty(base64Data))
                {
                    attachment.ImageData.AddTag(imageField, base64Data);
                }
            }
            _reportFile.ChDir(currentDirectory);
        }

        /// <summary>
        /// Null or empty data gives an empty base64 string, which callers treat as no image.
        /// </summary>
        private void ReadImagesData(string path, out string format, out string base64Data)
        {
            var data = _reportFile.ReadAllBytes(path);
            format = string.Empty;
            base64Data = string.Empty;

            if (data != null && data.Length > 0)
                base64Data = Convert.ToBase64String(data);
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Map and read-only map flags give "map"; any other image flag gives "photo".
        /// </summary>
        private string GetAttachType(FieldFlags flags)
        {
            return flags.IsMap() || flags.IsMapReadonly() ? "map" : "photo";
        }

        /// <summary>
        /// Setting this before ToNorletec makes that call import the given document instead of
        /// reading its file; after FromNorletec it holds the document that was built.
        /// </summary>
        public NorletecXmlDocument Document
        {
            get { return _document; }
            set { _document = value; }
        }

        #endregion
    }
}
