/*
 * Tests of the ReportUtils tools on reports written through ReportFile, with in-memory sources of
 * forms in place of a forms folder or a forms service. CodeFormFactory serves one-page definitions
 * by case-insensitive form id, MemoryFormFileManager serves forms and form headers, and
 * MemoryFormsClient serves definitions and form names. Each test registers the forms it needs on
 * the factory owned by its test instance, writes a report, runs one tool and checks what the tool
 * stored, often after reopening the path. Members the fakes do not support throw
 * NotSupportedException, so a tool that calls one of them fails the test.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using NORLETEC.Framework;
using NORLETEC.Framework.FileSystem;
using NORLETEC.Framework.Forms;
using NORLETEC.Framework.Forms.Sky;
using NORLETEC.Framework.ReportUtils;
using NORLETEC.Framework.ReportUtils.Models;
using NORLETEC.Framework.SOA;
using NORLETEC.Framework.Tags;
using Xunit;

namespace NORLETEC.Tests
{
    /// <summary>
    /// Form definitions built in code, served by form id (the instance is ignored).
    /// </summary>
    internal class CodeFormFactory : IFormDefinitionFactory
    {
        /// <summary>
        /// Case-insensitive keys let lookups such as "pht" and "urar" find forms registered in
        /// upper case.
        /// </summary>
        private readonly Dictionary<string, FormDefinition> _defs = new Dictionary<string, FormDefinition>(StringComparer.OrdinalIgnoreCase);

        public FormDefinition Add(string formId, string commandLine, bool replicated, params FieldEle[] fields)
        {
            // Assigning through the indexer replaces an earlier definition with the same id. The
            // definition is returned so a test can add TagDataPaths to it.
            return _defs[formId] = Define(new FormDefinitionInfo { FormId = formId, DesignCommandLine = commandLine, IsReplicated = replicated }, fields);
        }

        /// <summary>A definition of one page holding the fields.</summary>
        public static FormDefinition Define(FormDefinitionInfo info, params FieldEle[] fields)
        {
            var def = new FormDefinition(info);
            var page = new PageDefinition();
            page.Fields.AddRange(fields);
            def.Add(page);
            return def;
        }

        /// <summary>
        /// The flags are stored as RawFlags, and the four indices give the field's position on its
        /// form.
        /// </summary>
        public static FieldEle Field(string tag, FieldFlags flags, string description = null, int page = 0, int section = 0, int sub = 0, int index = 0)
        {
            return new FieldEle { TagName = tag, RawFlags = (uint)flags, Description = description, PageIndex = page, SectionIndex = section, SubSectionIndex = sub, FieldIndex = index };
        }

        public IEnumerable<FormDefinitionInfo> AllFormDefInfos { get { return _defs.Values.Select(d => d.Info); } }

        /// <summary>
        /// The instance number is ignored; every instance of a form shares one definition.
        /// </summary>
        public FormDefinition GetFormDefinition(string formId, int instance) { return GetFormDefinition(formId); }

        public FormDefinition GetFormDefinition(string formId)
        {
            FormDefinition def;
            // Unknown ids give null, which the tools treat as a form with no definition (for
            // example "NOFORM" or "GONE").
            return _defs.TryGetValue(formId, out def) ? def : null;
        }

        public string GetFormName(string formId, int instance) { return formId; }

        /// <summary>
        /// Encodes an image in the given format, so tests can put real image bytes into report
        /// streams.
        /// </summary>
        public static byte[] Encode(Image image, ImageFormat format)
        {
            using (var ms = new MemoryStream())
            {
                image.Save(ms, format);
                return ms.ToArray();
            }
        }
    }

    /// <summary>
    /// The report tools of ReportUtils on reports made through ReportFile.
    /// </summary>
    public class ReportUtilsTests : ReportFileFixture
    {
        /// <summary>
        /// Each xUnit test gets a new class instance, so forms added in one test never reach
        /// another.
        /// </summary>
        private readonly CodeFormFactory _forms = new CodeFormFactory();

        private static FieldEle F(string tag, FieldFlags flags, string description = null)
        {
            return CodeFormFactory.Field(tag, flags, description);
        }

        /// <summary>
        /// Entries are appended in the order given, which sets the order of the document's items.
        /// </summary>
        private static void AddPack(IReportFile report, params string[] entries)
        {
            foreach (var e in entries)
                report.DefaultConfigIniFile.PakEntryList.Add(new PakEntry(e));
        }

        /// <summary>In-memory forms and form headers in place of a forms folder.</summary>
        private class MemoryFormFileManager : IFormFileManager
        {
            /// <summary>
            /// Forms are keyed by their own FormId and looked up by form name through
            /// GetFormByFormname.
            /// </summary>
            public readonly Dictionary<string, IForm> Forms = new Dictionary<string, IForm>(StringComparer.OrdinalIgnoreCase);
            public readonly List<KeyValuePair<string, FormPeekInfo>> Peeks = new List<KeyValuePair<string, FormPeekInfo>>();

            public void AddForm(string cmdLine, string actualCommandLine, FormClassifications classes)
            {
                // The header is cast to FormHeader because the classification is set through the
                // concrete type.
                var form = new Form { CmdLine = cmdLine, ActualCommandLine = actualCommandLine };
                ((FormHeader)form.Header).Classifications = classes;
                Forms[form.FormId] = form;
            }

            /// <summary>
            /// Peeks keep the order they were added in, and FormFilenames lists the files in that
            /// order.
            /// </summary>
            public void AddPeek(string file, string commandLine, bool replicated)
            {
                Peeks.Add(new KeyValuePair<string, FormPeekInfo>(file, new FormPeekInfo { CommandLine = commandLine, FormHeader = new FormHeader { IsReplicated = replicated } }));
            }

            public string FormsFolder { get; set; }
            public bool LookInSubFolders { get; set; }
            public string[] FormFilenames { get { return Peeks.Select(p => p.Key).ToArray(); } }
            public IForm GetFormByFormname(string formName) { return GetFormByFormname(formName, false); }
            /// <summary>
            /// The download flag is ignored; only forms already added are found.
            /// </summary>
            public IForm GetFormByFormname(string formName, bool downloadIfNeeded) { IForm f; return Forms.TryGetValue(formName, out f) ? f : null; }
            public IForm GetFormByFilename(string filename) { throw new NotSupportedException(); }
            public IForm GetFormByFilename(string filename, bool downloadIfNeeded) { throw new NotSupportedException(); }
            public IForm GetFormByFormId(string formId) { throw new NotSupportedException(); }
            public IForm GetFormByFormId(string formId, bool downloadIfNeeded) { throw new NotSupportedException(); }
            public IFormPeekInfo PeekFormByFormname(string formname, bool loadTagPaths) { throw new NotSupportedException(); }
            public IFormPeekInfo PeekFormByFormname(string formname, bool loadTagPaths, bool loadRawFields) { throw new NotSupportedException(); }
            /// <summary>
            /// First throws if no peek was added for the file name.
            /// </summary>
            public IFormPeekInfo PeekFormByFilename(string filename, bool loadTagPaths) { return Peeks.First(p => p.Key == filename).Value; }
            public IFormPeekInfo PeekFormByFilename(string filename, bool loadTagPaths, bool loadRawFields) { return PeekFormByFilename(filename, loadTagPaths); }
        }

        /// <summary>
        /// One object serves as both the REST client and the manifest for the slot repository.
        /// </summary>
        private class MemoryFormsClient : IFormsServiceRestClient, IFormsManifest
        {
            public CodeFormFactory Forms;
            public string[] FormNames { get; set; }
            public FormDefinition GetFormDefinition(string formId)
            {
                var def = Forms.GetFormDefinition(formId);
                // Unlike the factory, this throws for an unknown id; the name "BROKEN" in a
                // manifest reaches this path.
                if (def == null) throw new InvalidOperationException("no form " + formId);
                return def;
            }
            public IEnumerable<FormInfoDto> GetAllFormInfoDtos() { throw new NotSupportedException(); }
        }

        /// <summary>
        /// The pack has four entries but the document has five items. GONE has no definition and
        /// becomes MissingForm, ".PDF1" becomes an attachment, and a ReviewMasterResults item comes
        /// last.
        /// </summary>
        [Fact]
        public void DocumentListsPackItemsAndReadsTagsImagesSketchesAndSignatures()
        {
            var name = CodeFormFactory.Field(@"URAR\NAME.1", FieldFlags.Text, null, 1, 2, 3, 4);
            var photo = F(@"URAR\PHOTO.1", FieldFlags.Image);
            var photo2 = F(@"URAR\PHOTO.2", FieldFlags.Image);
            var sketch = F(@"URAR\SKETCH.1", FieldFlags.Drawing);
            var sig = F(@"URAR\APPR_SIG.1", FieldFlags.Signature);
            _forms.Add("URAR", "URAR,URAR", false, name, photo, photo2, sketch, sig);
            var text = CodeFormFactory.Field(@"ADDM\TEXT.1", FieldFlags.Text, null, 0, 0, 0, 7);
            _forms.Add("ADDM", "ADDM,ADDM", false, text);
            using (var report = Create())
            {
                AddPack(report, "URAR,URAR", "GONE,GONE", ".PDF1,Doc", "ADDM,ADDM");
                report.DefaultConfigIniFile.MainForm = "URAR";
                report.DefaultConfigIniFile.LastRuleFileDescription = "Rules";
                // The photo tag's value "PIC1" names the image stored at \IMAGES\PIC1\IMAGE. In
                // the same way the sketch value "SK.1" names \DRAWINGS\WMF\SK.1, and the signature
                // value names a storage under \SECURITY\SIGNATURES.
                report.WriteTagData(name.TagName, "Jane", FieldFlags.Text, FieldFormat.Left);
                report.WriteTagData(photo.TagName, "PIC1", FieldFlags.Image, FieldFormat.Center);
                report.WriteAllBytes(@"\IMAGES\PIC1\IMAGE", CodeFormFactory.Encode(new Bitmap(8, 6), ImageFormat.Jpeg));
                report.WriteTagData(sketch.TagName, "SK.1", FieldFlags.Drawing, FieldFormat.Center);
                report.WriteAllBytes(@"\DRAWINGS\WMF\SK.1", CodeFormFactory.Encode(new Bitmap(5, 4), ImageFormat.Png));
                report.WriteTagData(sig.TagName, "Appraiser", FieldFlags.Signature, FieldFormat.Center);
                report.WriteAllBytes(@"\SECURITY\SIGNATURES\APPRAISER\SIGNATURE", new byte[] { 1, 2, 3 });
            }
            using (INorletecDocument doc = new NorletecDocumentFactory(_forms).Create(_path))
            {
                Assert.Equal(new[] { DocumentItemTypes.Form, DocumentItemTypes.MissingForm, DocumentItemTypes.Attachment, DocumentItemTypes.Form, DocumentItemTypes.ReviewMasterResults },
                    doc.Items.Select(i => i.Type).ToArray());
                Assert.Equal(new[] { "URAR", "GONE", ".PDF1", "ADDM" }, doc.Items.Take(4).Select(i => i.Name));
                // The item holds the very definition the factory returned, not a copy.
                Assert.Same(_forms.GetFormDefinition("ADDM"), ((IFormDocumentItem)doc.Items[3]).FormDef);
                Assert.Equal("URAR", doc.MainForm);
                Assert.True(doc.HasTagData(name));
                // ADDM's text tag was never written, so the document reports no data for it.
                Assert.False(doc.HasTagData(text));
                Assert.Equal("Jane", doc.GetTextData(name));
                Assert.Equal("Jane", doc.GetTagInfo(name).DataStream.TagData);
                Assert.Equal(8, doc.GetImage(photo).Width);
                // PHOTO.2 has no tag and so no image.
                Assert.False(doc.ImageExists(photo2));
                Assert.Equal(5, doc.GetSketch(sketch).Width);
                Assert.Equal(new byte[] { 1, 2, 3 }, doc.GetSignatureBytes(sig));
                // A lower-case tag name resolves to the same field as the upper-case one.
                Assert.Equal(0x01020304L, doc.GetFieldLocationId(@"urar\name.1"));
                // The text field's page, section and subsection are 0 and its index is 7, so the
                // low 32 bits are 7. Above them the id holds 1, whereas URAR's id has nothing
                // there.
                Assert.Equal((1L << 32) + 7, doc.GetFieldLocationId(text.TagName));
                Assert.True(doc.AnalysisInfo.HasResults);
                // The results are reported and the rule description set on the configuration is
                // read back through AnalysisInfo.
                Assert.Equal("Rules", doc.AnalysisInfo.LastRuleFileDescription);
            }
            // A document over a report it was handed leaves that report open, also after it
            // owned a report opened by name.
            using (var report = new ReportFile(_path))
            {
                using (var doc = new NorletecDocumentFactory(_forms).Create(report))
                {
                    Assert.Equal(5, doc.Items.Count);
                }
                Assert.True(report.IsOpen);
            }
            using (var doc = new NorletecDocumentFactory(_forms).Create(_path))
            {
                // After Close the same document can be opened on a report it was handed. Closing
                // it again leaves that report open.
                doc.Close();
                using (var report = new ReportFile(_path))
                {
                    doc.Open(report);
                    doc.Close();
                    Assert.True(report.IsOpen);
                }
            }
        }

        /// <summary>
        /// The pack is rebuilt from what the report holds: the storages under \DATA and the ORDER
        /// storage at the root. Forms come from the in-memory manager.
        /// </summary>
        [Fact]
        public void PakBuilderRebuildsPackAndOptionsFromDataStorages()
        {
            var manager = new MemoryFormFileManager();
            manager.AddForm("ADDM,ADDM", "ADDM,ADDM", FormClassifications.None);
            // URAR is the form classified Main, so its id replaces %PRIMARY% in every entry,
            // including the lower-case %primary% of ORDER.
            manager.AddForm("URAR,URAR", "URAR,URAR,%PRIMARY%", FormClassifications.Main);
            manager.AddForm("ORDER", "ORDER,%primary%", FormClassifications.None);
            var builder = new PakBuilder { FormFileManager = manager, PakName = "Rebuilt" };
            using (var report = Create())
            {
                report.WriteTagData(@"\DATA\ADDM\TEXT.1", "a");
                report.WriteTagData(@"\DATA\URAR\NAME.1", "b");
                // STRAY has no form in the manager and gets no pack entry.
                report.WriteTagData(@"\DATA\STRAY\X.1", "c");
                report.WriteAllBytes(@"\ORDER\ORDER.DATA", new byte[] { 1 });
                builder.CreatePak(report);
                // A second build on the same report throws.
                Assert.Throws<PakBuilderException>(() => builder.CreatePak(report));
            }
            using (var report = new ReportFile(_path))
            {
                var ini = report.DefaultConfigIniFile;
                // Resulting order: ORDER first, then the main form, then ADDM, although the data
                // was written ADDM first.
                Assert.Equal(new[] { "ORDER,URAR", "URAR,URAR,URAR", "ADDM,ADDM" }, ini.PakEntryList.Select(e => e.CompleteEntry));
                Assert.Equal("URAR", ini.Primary);
                Assert.Equal("Rebuilt", ini.PakName);
                Assert.True(ini.VITOrderAccept);
                // The build also sets the pack name and VITOrderAccept, and gives the file a
                // non-empty FileId.
                Assert.False(string.IsNullOrEmpty(ini.FileId));
            }
        }

        /// <summary>
        /// CreateNew discards the existing entry "OLD,OLD", and each AddForm builds an entry from
        /// the form's definition.
        /// </summary>
        [Fact]
        public void ConfigIniGeneratorFillsPackFromFormDefinitions()
        {
            // The first part of the command line is replaced by the form id, and %PRIMARY% by the
            // Primary option: "Header Layout,URAR,%PRIMARY%" becomes "URAR,URAR,URAR".
            _forms.Add("URAR", "Header Layout,URAR,%PRIMARY%", false);
            _forms.Add("PHT", "Photos,PHOTO%NUM%,%PRIMARY%", true);
            using (var report = Create())
            {
                AddPack(report, "OLD,OLD");
                var generator = new ConfigIniGenerator(_forms, report.DefaultConfigIniFile);
                generator.CreateNew(new ConfigIniGenerationOptions { MainForm = "URAR", Primary = "URAR", PakName = "Default" });
                generator.AddForm("URAR");
                // For the replicated form, %NUM% takes the instance, giving "PHT,PHOTO2,URAR". The
                // repeated call adds no second entry.
                generator.AddForm("PHT", 2);
                generator.AddForm("PHT", 2);
                // The generator only edits the configuration; this Save stores it before the
                // report closes.
                report.DefaultConfigIniFile.Save();
            }
            using (var report = new ReportFile(_path))
            {
                var ini = report.DefaultConfigIniFile;
                Assert.Equal(new[] { "URAR,URAR,URAR", "PHT,PHOTO2,URAR" }, ini.PakEntryList.Select(e => e.CompleteEntry));
                Assert.Equal("URAR", ini.MainForm);
                Assert.Equal("Default", ini.PakName);
            }
        }

        /// <summary>
        /// The generator finds image slots from the PHT definition; the command line's PIC1 and
        /// PIC2 pair with PHOTO.1 and PHOTO.2 and with the caption field under P1 and P2.
        /// </summary>
        [Fact]
        public void ImageWriterFillsSlotFoundByGeneratorWithImageAndCaption()
        {
            var photo1 = F(@"PHOTOPAGE\PHOTO.1", FieldFlags.Image);
            var photo2 = F(@"PHOTOPAGE\PHOTO.2", FieldFlags.Image);
            _forms.Add("PHT", "PHT,PHOTOPAGE,PIC1,PIC2", false,
                F(@"PHOTOPAGE\HEADER.1", FieldFlags.Text), photo1, F(@"PHOTOPAGE\P1\CAPTION.1", FieldFlags.Text),
                photo2, F(@"PHOTOPAGE\P2\CAPTION.1", FieldFlags.Text));
            _forms.Add("BLANK", "BLANK,BLANK", false);
            using (var report = Create())
            {
                AddPack(report, "PHT,PHOTOPAGE,PIC1,PIC2");
                var writer = new ImageWriter(new ImageSlotInfoGenerator(_forms), report);
                // Position 1 picks the second slot (PIC2), so the bitmap goes to PHOTO.2 and its
                // first metadata string becomes the P2 caption.
                var records = new[]
                {
                    new LayoutInsertRecord { LayoutId = "PHT", Position = 0, Records = new List<ImageInsertRecord>
                        { new ImageInsertRecord { Data = new Bitmap(9, 7), Position = 1, MetaData = new List<string> { "Rear view" } } } },
                    new LayoutInsertRecord { LayoutId = "NOFORM", Position = 0, Records = new List<ImageInsertRecord>() },
                    // A form without fields has no slots, and that is no error.
                    new LayoutInsertRecord { LayoutId = "BLANK", Position = 0, Records = new List<ImageInsertRecord>() }
                };
                var errors = writer.Write(records).ToList();
                // Only NOFORM, which has no definition, yields an error. BLANK has no slots and
                // passes silently.
                Assert.Single(errors);
                Assert.StartsWith("Unable to find Image Layout Info", errors[0].Description);
                Assert.Equal("Rear view", report.ReadTagData(@"PHOTOPAGE\P2\CAPTION.1"));
                // The first slot was not filled, so its caption stays empty.
                Assert.Equal("", report.ReadTagData(@"PHOTOPAGE\P1\CAPTION.1"));
                using (var doc = new NorletecDocumentFactory(_forms).Create(report))
                {
                    Assert.Equal(9, doc.GetImage(photo2).Width);
                    // PHOTO.1 has no image and gives null.
                    Assert.Null(doc.GetImage(photo1));
                }
            }
        }

        [Fact]
        public void TagWriterWritesTagsWithTheFieldsFlagsAndRefusesUnknownOnes()
        {
            // The field's flags and format are taken from the definition, not passed by the
            // caller.
            _forms.Add("URAR", "URAR,URAR", false, new FieldEle { TagName = @"URAR\SUBJECT\PRICE.1", RawFlags = (uint)FieldFlags.NumericCostApproach, RawFormat = (uint)FieldFormat.Dollar });
            using (var report = Create())
            {
                var writer = new TagWriter(_forms, report);
                writer.WriteTagData(@"URAR\SUBJECT\PRICE.1", "100");
                var info = report.ReadTagInfo(@"URAR\SUBJECT\PRICE.1", TagOptions.TagStream);
                Assert.Equal("100", info.DataStream.TagData);
                Assert.Equal(0x0008, info.DataStream.Flags);
                Assert.Equal(0x0010, info.DataStream.FlagsEx);
                Assert.Equal((int)FieldFormat.Dollar, info.DataStream.Format);
                // A tag missing from a known form, a form with no definition, and a form part "@1"
                // are each refused.
                Assert.Throws<InvalidOperationException>(() => writer.WriteTagData(@"URAR\SUBJECT\NOPE.1", "1"));
                Assert.Throws<InvalidOperationException>(() => writer.WriteTagData(@"NOFORM\SUBJECT\NOPE.1", "1"));
                Assert.Throws<InvalidOperationException>(() => writer.WriteTagData(@"@1\SUBJECT\PRICE.1", "1"));
                // Passing false skips the definition check and writes the tag anyway.
                writer.WriteTagData(@"URAR\SUBJECT\NOPE.1", "free", false);
                Assert.Equal("free", report.ReadTagData(@"URAR\SUBJECT\NOPE.1"));
            }
        }

        [Fact]
        public void SketchWriterWritesSketchPreviewAndRedirector()
        {
            var drawFile = F(@"FLOORPLANPAGE1\DRAW_FILE.1", FieldFlags.Drawing);
            // The SKETCH definition lets the document below find drawFile. The writer itself
            // receives only the report.
            _forms.Add("SKETCH", "Sketch,FLOORPLANPAGE1,%PRIMARY%,Company_Logo_1", false, drawFile);
            using (var report = Create())
            {
                AddPack(report, "URAR,URAR");
                report.DefaultConfigIniFile.MainForm = "URAR";
                // The pack entry the writer adds takes its primary from the report's MainForm,
                // URAR.
                var writer = new DesktopSketchWriter(report);
                // An empty result means no errors. The sketch bytes go to a stream under \DRAWINGS
                // and the preview to \DRAWINGS\WMF under the same name.
                Assert.Empty(writer.Write(new byte[] { 1, 2, 3 }, new List<byte[]> { CodeFormFactory.Encode(new Bitmap(4, 3), ImageFormat.Png) }));
                Assert.Contains("SKETCH,FLOORPLANPAGE1,URAR,Company_Logo_1", report.DefaultConfigIniFile.PakEntryList.Select(e => e.CompleteEntry));
                Assert.Equal(new byte[] { 1, 2, 3 }, report.ReadAllBytes(@"\DRAWINGS\eServices.NORLETEC Sketch.Sketch.1"));
                Assert.Contains("eServices.NORLETEC Sketch.Sketch.1", report.GetStreamNames(@"\DRAWINGS\WMF"));
                using (var doc = new NorletecDocumentFactory(_forms).Create(report))
                {
                    // The document reaches the preview through the drawing field, so the 4-pixel
                    // width shows that the redirect is in place.
                    Assert.Equal(4, doc.GetSketch(drawFile).Width);
                }
                var many = Enumerable.Repeat(new byte[] { 0 }, 7).ToList();
                // Seven images give a single error with this text, spelled as the writer spells
                // it.
                Assert.Equal("To many images sent to sketch writer", writer.Write(null, many).Single().Description);
            }
        }

        [Fact]
        public void SketchHealerDropsCorruptRedirectsAndBadPreviewNames()
        {
            // Twenty bytes that the healer is expected to treat as a corrupt redirect.
            var corrupt = new byte[20];
            corrupt[17] = 0xC3;
            using (var report = Create())
            {
                report.WriteTagData(@"\DATA\FLOORPLANPAGE1\DRAW_FILE.1", "SK.1", FieldFlags.Drawing, FieldFormat.Center);
                report.WriteAllBytes(@"\DATA\FLOORPLANPAGE1\DRAW_FILE.2", corrupt);
                report.WriteAllBytes(@"\DRAWINGS\WMF\SK.1", CodeFormFactory.Encode(new Bitmap(2, 2), ImageFormat.Png));
                report.WriteAllBytes("\\DRAWINGS\\WMF\\SK\u00e9.2", new byte[] { 1 });
                var healer = new SketchHealer();
                // Heal removes DRAW_FILE.2 and the preview whose name has a non-ASCII letter. It
                // keeps DRAW_FILE.1 and its preview SK.1.
                healer.Heal(report);
                Assert.Null(report.ReadAllBytes(@"\DATA\FLOORPLANPAGE1\DRAW_FILE.2"));
                Assert.Equal("SK.1", report.ReadTagData(@"\DATA\FLOORPLANPAGE1\DRAW_FILE.1"));
                Assert.Null(report.ReadAllBytes("\\DRAWINGS\\WMF\\SK\u00e9.2"));
                Assert.Equal(new[] { @"\DRAWINGS\WMF\SK.1" }, healer.PreviewImages);
                // The remaining previews and the first redirect value are exposed on the healer
                // after Heal.
                Assert.Equal("SK.1", healer.Redirector1Value);
            }
        }

        [Fact]
        public void ReplicatedFormHealerPutsInstancesInOrder()
        {
            // PHT and MAP are replicated; URAR is not and keeps its place.
            _forms.Add("PHT", "PHT,P%NUM%,%PRIMARY%", true);
            _forms.Add("URAR", "URAR,URAR", false);
            // A page named by its number alone.
            _forms.Add("MAP", "MAP,%NUM%", true);
            using (var report = Create())
            {
                // PHT's instances P3, P1, P2 and MAP's 2, 1 are out of order. MAP's page name is
                // just the number.
                AddPack(report, "URAR,URAR", "PHT,P3,URAR", "PHT,P1,URAR", "PHT,P2,URAR", "MAP,2", "MAP,1");
                new ReplicatedFormHealer(_forms).Heal(report);
            }
            using (var report = new ReportFile(_path))
            {
                // After healing, each replicated form's instances are in ascending order. The
                // healed pack was stored when the report closed.
                Assert.Equal(new[] { "URAR,URAR", "PHT,P1,URAR", "PHT,P2,URAR", "PHT,P3,URAR", "MAP,1", "MAP,2" },
                    report.DefaultConfigIniFile.PakEntryList.Select(e => e.CompleteEntry));
            }
        }

        /// <summary>
        /// TIFF image data is rewritten as PNG; other formats are left byte for byte.
        /// </summary>
        [Fact]
        public void ReportImageHealerRewritesTiffAsPngAndLeavesOtherImages()
        {
            var png = CodeFormFactory.Encode(new Bitmap(3, 3), ImageFormat.Png);
            using (var report = Create())
            {
                report.WriteTagData(@"\DATA\URAR\PHOTO.1", "PIC1", FieldFlags.Image, FieldFormat.Center);
                report.WriteTagData(@"\DATA\URAR\PHOTO.2", "PIC2", FieldFlags.Image, FieldFormat.Center);
                report.WriteAllBytes(@"\IMAGES\PIC1\IMAGE", CodeFormFactory.Encode(new Bitmap(6, 5), ImageFormat.Tiff));
                report.WriteAllBytes(@"\IMAGES\PIC2\IMAGE", png);
                new ReportImageHealer().Heal(report);
                var healed = report.ReadAllBytes(@"\IMAGES\PIC1\IMAGE");
                // The first four bytes are the PNG signature, and the pixel width is kept.
                Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, healed.Take(4));
                using (var image = Image.FromStream(new MemoryStream(healed)))
                {
                    Assert.Equal(6, image.Width);
                }
                Assert.Equal(png, report.ReadAllBytes(@"\IMAGES\PIC2\IMAGE"));
            }
        }

        [Fact]
        public void ComparableInfoListsEachGroupUpToItsHighestInstance()
        {
            // The form's tag data paths alone drive the result; no report is opened.
            var def = _forms.Add("URAR", "URAR,URAR", false);
            def.TagDataPaths.AddRange(new[] { @"URAR\COMP_SALES_3", @"URAR\COMP_SALES_1", @"URAR\OTHER\COMP_SALES_1", @"URAR\SITE" });
            // NOFORM has no definition and adds nothing, without error.
            var entries = new ComparableInfo2(_forms).GetEntries(new[] { "URAR", "NOFORM" }).ToList();
            Assert.Equal(new[] { 1, 2, 3 }, entries.Select(e => e.Instance));
            Assert.True(entries.All(e => e.Group == FormGroup.ComparableSales));
            // Instances run from 1 up to the highest found (3). The missing instance 2 gets an
            // empty base path, and the nested OTHER\COMP_SALES_1 adds no entry.
            Assert.Equal(new[] { @"URAR\COMP_SALES_1", "", @"URAR\COMP_SALES_3" }, entries.Select(e => e.BasePath));
        }

        [Fact]
        public void ComparableInfoListsThePlainSubjectAsItsFirstInstance()
        {
            // "URAR\SUBJECT" has no number, yet it counts as the first subject instance.
            var def = _forms.Add("URAR", "URAR,URAR", false);
            def.TagDataPaths.AddRange(new[] { @"URAR\SUBJECT", @"URAR\SUBJECT_2", @"URAR\COMP_SALES_1", @"URAR\COMP_LIST_1" });
            var info = new ComparableInfo2(_forms);
            var entries = info.GetEntries(new[] { "URAR" }).ToList();
            // The subject count is 1 even though SUBJECT_2 is present.
            Assert.Equal(1, info.GetComparableCount(FormGroup.Subject));
            Assert.Contains(entries, e => e.Group == FormGroup.Subject && e.Instance == 1 && e.BasePath == @"URAR\SUBJECT");
            // A path whose group has no number reports -1 as its iteration.
            Assert.Equal(-1, new TagNameDescriptor(@"URAR\SUBJECT\NAME.1").GroupIteration);
        }

#pragma warning disable 618
        /// <summary>
        /// Warning 618 (use of obsolete members) is silenced around this test because both
        /// repositories are used here.
        /// </summary>
        [Fact]
        public void PersistedRepositoriesAnswerFromTheFormsGiven()
        {
            var manager = new MemoryFormFileManager();
            manager.AddPeek("a.form", "URAR,URAR", false);
            manager.AddPeek("b.form", "PHT,PHOTO%NUM%", true);
            manager.AddPeek("c.form", "URAR,OTHER", true);
            var forms = new PersistedFormInfoRepository(manager);
            // Lookup is case-insensitive. a.form's command line wins over c.form's for URAR.
            Assert.Equal("URAR,URAR", forms["urar"].CommandLine);
            // The replicated flag comes from the peeked form header.
            Assert.True(forms["PHT"].IsReplicable);
            Assert.Null(forms["NOFORM"]);

            _forms.Add("PHT", "PHT,PHOTOPAGE,PIC1,PIC2", false,
                F(@"PHOTOPAGE\PHOTO.1", FieldFlags.Image), F(@"PHOTOPAGE\CAPTION.1", FieldFlags.Text),
                F(@"PHOTOPAGE\PHOTO.2", FieldFlags.Image), F(@"PHOTOPAGE\CAPTION.2", FieldFlags.Text));
            _forms.Add("URAR", "URAR,URAR", false, F(@"URAR\NAME.1", FieldFlags.Text));
            var client = new MemoryFormsClient { Forms = _forms, FormNames = new[] { "PHT", "URAR", "BROKEN" } };
            // BROKEN is in the manifest, but the client throws for it, and the repository still
            // answers for the other forms.
            var slots = new PersistedImageSlotInfoRepository(client, client);
            var layout = slots.GetLayoutInfo("pht");
            Assert.Equal(new[] { "PIC1", "PIC2" }, layout.ImageSlots.Select(s => s.RedirectorValue));
            // The caption for the second slot is the CAPTION.2 field, attached as its only
            // metadata tag.
            Assert.Equal(@"PHOTOPAGE\CAPTION.2", layout.ImageSlots[1].MetaDataTags.Single().TagName);
            // URAR has no image fields and so no layout.
            Assert.Null(slots.GetLayoutInfo("URAR"));
        }
#pragma warning restore 618

        [Fact]
        public void RedirectedImageData_ImageSetByTheCaller_GivesItsJpegStream()
        {
            // Only the decoded size of the stream is checked, not its encoding.
            var data = new RedirectedImageData { Image = new Bitmap(8, 6) };
            using (var image = Image.FromStream(new MemoryStream(data.ImageStream.RawData)))
                Assert.Equal(new Size(8, 6), image.Size);
        }
    }
}
