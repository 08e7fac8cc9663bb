/*
 * Tests for moving appraisal data between the XML exchange format and reports: import with
 * NorletecXmlTranslator.ToNorletec and the converter program, export with FromNorletec, image-only
 * import, the form-id map and pack-list helpers. The constructor writes a forms folder of
 * definitions (and, for listed forms, .form files) and builds one FormDefinitionFactory over it,
 * and every test works against that folder. WriteXml and its helpers build exchange documents
 * whose tags, redirects and base64 attachments produce the report contents that the assertions
 * read back through ReportFile. Import fails the test with the translator's messages whenever a
 * translation does not succeed.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using NORLETEC.Framework;
using NORLETEC.Framework.External;
using NORLETEC.Framework.FileSystem;
using NORLETEC.Framework.Forms;
using NORLETEC.Framework.Forms.Sky;
using NORLETEC.Framework.NorletecXml;
using Xunit;
using static NORLETEC.Tests.CodeFormFactory;

namespace NORLETEC.Tests
{
    /// <summary>
    /// XML import (the converter's start and NorletecXmlTranslator.ToNorletec), export, image pages
    /// and pack lists, over a forms folder and reports made here.
    /// </summary>
    public class NorletecXmlTests : ReportFileFixture
    {
        /// <summary>
        /// Short names for the two field kinds that most fields here use.
        /// </summary>
        const FieldFlags Text = FieldFlags.Text, Image = FieldFlags.Image;
        /// <summary>
        /// Distinct byte contents for the image and the thumbnail. Some attachments swap them, so
        /// each check shows which binary landed in which storage.
        /// </summary>
        static readonly byte[] Img = { 1, 2, 3, 4 }, Thumb = { 9, 8 };
        readonly string _forms;
        readonly FormDefinitionFactory _factory;

        public NorletecXmlTests()
        {
            // Every test gets its own forms folder inside the fixture's temp folder.
            _forms = Path.Combine(_dir, "forms");
            Directory.CreateDirectory(_forms);
            WriteSubjInfo(_forms);
            // A replicated photo page and its variants by instance, which the factory counts from 0.
            foreach (var file in new[] { "PHT3", "PHT3_1" })
                WriteForm(_forms, file, "PHT3,PHOTOPAGE%NUM%,P1A%NUM%", true, file == "PHT3", Field(@"\DATA\@1\PHOTO.1", Image), Field(@"\DATA\@1\PAGE_NOTE.1", Text));
            // PHT3_2 is not listed, so it only exists as a definition that the factory picks for a
            // later instance.
            WriteForm(_forms, "PHT3_2", "PHT3,PHOTOPAGE%NUM%,P2A%NUM%", true, false, Field(@"\DATA\@1\PHOTO.1", Image), Field(@"\DATA\@1\PAGE_NOTE.1", Text));
            WriteForm(_forms, "SKETCH", "SKETCH", false, true, Field(@"SKETCH_IMG.1", FieldFlags.Drawing));
            WriteForm(_forms, "SUB3", "Header,SUB3,SUBJFRONT", false, false, Field(@"\DATA\SUB3\FRONT.1", Image));
            // A null client makes the factory read definitions and form files from the forms
            // folder.
            _factory = new FormDefinitionFactory(null) { FormFileManager = new FormFileManager(_forms) };
        }

        /// <summary>
        /// A form as the factory finds it: its definition (.formdef) and, when listed, a form file
        /// whose command line names its id.
        /// </summary>
        static void WriteForm(string dir, string file, string cmd, bool replicated, bool listed, params FieldEle[] fields)
        {
            // The form id is the file name before any underscore, so PHT3, PHT3_1 and PHT3_2 all
            // define form PHT3.
            var def = Define(new FormDefinitionInfo { Description = file, FormId = file.Split('_')[0], DesignCommandLine = cmd, IsReplicated = replicated }, fields);
            File.WriteAllText(Path.Combine(dir, file + ".formdef"), def.Serialize());
            // Only listed forms get a form file, and that file only carries the command line.
            if (listed)
                new Form { CmdLine = cmd }.Save(Path.Combine(dir, file + ".form"));
        }

        /// <summary>
        /// Also used to put SUBJINFO into the common forms folder that the converter program reads.
        /// </summary>
        internal static void WriteSubjInfo(string dir)
        {
            WriteForm(dir, "SUBJINFO", "SUBJINFO,SUBJ_PHOTO%NUM%", false, true,
                Field(@"SUBJECT\SUBJ_PROPERTY_ADDRESS.1", Text), Field(@"SUBJECT\CITY.1", Text), Field(@"SUBJECT\STATE.1", Text),
                Field(@"SUBJECT\ZIP_CODE.1", Text), Field(@"SUBJECT\COMMENTS.1", Text), Field(@"FILE_NO.1", Text), Field(@"PHOTO.1", Image));
        }

        string Path_(string name) { return Path.Combine(_dir, name); }

        static string Tag(string name, string value) { return string.Format("<tag name=\"{0}\">{1}</tag>", name, value); }

        /// <summary>
        /// Tag value that points the importer at the attachment with the given key.
        /// </summary>
        static string Redirect(string key) { return string.Format("../../../attachments/attachment[@key='{0}']", key); }

        /// <summary>
        /// Photo attachment whose image and thumbnail bytes are stored as base64.
        /// </summary>
        static string Attachment(string key, byte[] image, byte[] thumb)
        {
            return string.Format("<attachment key=\"{0}\" type=\"photo\"><image id=\"1\"><binary>{1}</binary></image><thumbnail><binary>{2}</binary></thumbnail></attachment>",
                key, Convert.ToBase64String(image), Convert.ToBase64String(thumb));
        }

        /// <summary>
        /// An exchange document: the primary form, the forms' inner XML and the attachments.
        /// </summary>
        string WriteXml(string name, string primary, string forms, string attachments = "")
        {
            var file = Path_(name);
            File.WriteAllText(file, string.Format("<norletecxml><appraisal><configuration><primary-form>{0}</primary-form></configuration><data>{1}</data><attachments>{2}</attachments></appraisal></norletecxml>",
                primary, forms, attachments));
            return file;
        }

        /// <summary>
        /// Tags in more go at form level, ahead of the SUBJECT section, which always holds the
        /// address and the city.
        /// </summary>
        string SubjInfoXml(string name, string city, string more = "")
        {
            return WriteXml(name, "SUBJINFO", "<form name=\"SUBJINFO\">" + more + "<section name=\"SUBJECT\" number=\"0\" type=\"subject\">" +
                Tag("SUBJ_PROPERTY_ADDRESS.1", "12 Elm Street") + Tag("CITY.1", city) + "</section></form>");
        }

        NorletecXmlTranslator Translator()
        {
            // The resolver lets the translator map XML form names that are not form ids to the
            // forms in the factory.
            return new NorletecXmlTranslator(_factory, new NorletecXmlFormNameToFormIdResolver(_factory));
        }

        NorletecXmlTranslatorResult Import(string xml, string report, bool overwrite, bool uniqueOnly = false, NorletecXmlTranslator translator = null)
        {
            translator = translator ?? Translator();
            var result = translator.ToNorletec(xml, report, new NorletecXmlTranslatorOptions { OverwriteNorletecFile = overwrite, XmlImportUniqueItemsOnly = uniqueOnly });
            // On failure, the translator's messages become the assertion text.
            Assert.True(result.Successful, string.Join(" | ", translator.Messages.Select(m => m.Text)));
            return result;
        }

        static ReportFile Open(string report)
        {
            // Read-write, so tests can also write tags and storages into an imported report.
            return new ReportFile(report, LegacyOpenFlags.OpenReadWrite);
        }

        static string[] Monikers(ReportFile r)
        {
            // Upper-cased so that comparisons ignore the case in which monikers are stored.
            return r.DefaultConfigIniFile.PakEntryList.Select(p => p.Moniker.ToUpper()).ToArray();
        }

        [Fact]
        public void Converter_ImportsTheArgumentFilesXmlIntoTheReport()
        {
            // The converter program reads forms from the common forms folder, not from the test's
            // own folder.
            var formsFolder = FilePathDefaults.CommonAppDataGenericForms;
            Directory.CreateDirectory(formsFolder);
            WriteSubjInfo(formsFolder);
            var report = Path_("order.norletec");
            var args = Path_("args.txt");
            // The argument file lists the XML path, the report path, two empty lines and a last
            // value, one per line.
            File.WriteAllLines(args, new[] { SubjInfoXml("order.xml", "Springfield"), report, "", "", "DalneZo" });

            // Main returns 0 after a successful import.
            Assert.Equal(0, NorletecXml2Norletec.Program.Main(new[] { args }));
            using (var r = Open(report))
            {
                Assert.Equal("Springfield", r.ReadTagData(@"\DATA\SUBJINFO\SUBJECT\CITY.1"));
                Assert.Contains("SUBJINFO", Monikers(r));
            }

            File.WriteAllLines(args, new[] { Path_("missing.xml"), report, "", "", "DalneZo" });
            // The XML file does not exist, so Main returns a non-zero code.
            Assert.NotEqual(0, NorletecXml2Norletec.Program.Main(new[] { args }));
        }

        [Fact]
        public void ToNorletec_NewReport_WritesPackFormAndSectionTagsAddendaAndImages()
        {
            var xml = SubjInfoXml("a.xml", "Springfield", Tag("FILE_NO.1", "F-7") + Tag("PHOTO.1", Redirect("k1")));
            var doc = XDocument.Load(xml);
            // A tag can hold both a value and an addendum element with a heading and a body.
            doc.Descendants("section").First().Add(XElement.Parse("<tag name=\"COMMENTS.1\">See addendum<addendum><heading>Head</heading><body>Long comment</body></addendum></tag>"));
            // The attachment k1 is added so that the PHOTO.1 redirect can be resolved.
            doc.Root.Element("appraisal").Element("attachments").Add(XElement.Parse(Attachment("k1", Img, Thumb)));
            doc.Save(xml);
            var report = Path_("a.norletec");

            Import(xml, report, true);

            using (var r = Open(report))
            {
                Assert.Contains("SUBJINFO", Monikers(r));
                Assert.Equal("SUBJINFO", r.DefaultConfigIniFile.Primary, StringComparer.OrdinalIgnoreCase);
                // Form-level tags sit directly under the form's data path, while section tags sit
                // under the section name.
                Assert.Equal("F-7", r.ReadTagData(@"\DATA\SUBJINFO\FILE_NO.1"));
                Assert.Equal("12 Elm Street", r.ReadTagData(@"\DATA\SUBJINFO\SUBJECT\SUBJ_PROPERTY_ADDRESS.1"));
                Assert.Equal("See addendum", r.ReadTagData(@"\DATA\SUBJINFO\SUBJECT\COMMENTS.1"));
                var addendum = r.ReadTagInfo(@"\DATA\SUBJINFO\SUBJECT\COMMENTS.1", TagOptions.AddendumData).AddendumData;
                Assert.Contains("Long comment", addendum.BodyRTF);
                Assert.Contains("Head", addendum.HeaderRTF);
                // The image tag names the storage that the form's command line gives its instance.
                Assert.Equal("SUBJ_PHOTO1", r.ReadTagData(@"\DATA\SUBJINFO\PHOTO.1"));
                Assert.Equal(Img, r.ReadAllBytes(@"\IMAGES\SUBJ_PHOTO1\IMAGE"));
                Assert.Equal(Thumb, r.ReadAllBytes(@"\IMAGES\SUBJ_PHOTO1\THUMBNAIL"));
                // The tracking list names the known tags that this import wrote.
                Assert.Contains(@"SUBJINFO\SUBJECT\CITY.1", r.ReadTagData(NorletecXmlTranslator.TagListPath));
            }
        }

        [Fact]
        public void ToNorletec_ExistingReport_ReplacesTagsOrKeepsThemWithUniqueItemsOnly()
        {
            var report = Path_("e.norletec");
            Import(SubjInfoXml("e1.xml", "Oldtown"), report, true);
            var xml = WriteXml("e2.xml", "SUBJINFO", "<form name=\"SUBJINFO\"><section name=\"SUBJECT\" number=\"0\" type=\"subject\">" +
                Tag("CITY.1", "Newtown") + Tag("STATE.1", "IL") + "</section></form>");

            // With unique items only, tags the report already has are kept: CITY stays Oldtown,
            // and the new STATE is added.
            Import(xml, report, false, true);
            using (var r = Open(report))
            {
                Assert.Equal("Oldtown", r.ReadTagData(@"\DATA\SUBJINFO\SUBJECT\CITY.1"));
                Assert.Equal("IL", r.ReadTagData(@"\DATA\SUBJINFO\SUBJECT\STATE.1"));
                Assert.Equal("12 Elm Street", r.ReadTagData(@"\DATA\SUBJINFO\SUBJECT\SUBJ_PROPERTY_ADDRESS.1"));
            }

            // Without that option the import replaces existing tags.
            Import(xml, report, false);
            using (var r = Open(report))
                Assert.Equal("Newtown", r.ReadTagData(@"\DATA\SUBJINFO\SUBJECT\CITY.1"));
            // Without overwrite the report must exist.
            Assert.False(Translator().ToNorletec(xml, Path_("none.norletec"), new NorletecXmlTranslatorOptions()).Successful);
        }

        [Fact]
        public void ToNorletec_OneTranslatorReadsEachCallsOwnFile()
        {
            // The same translator is used for two imports, and the second report must hold only
            // the second file's data.
            var translator = Translator();
            Import(SubjInfoXml("t1.xml", "First"), Path_("t1.norletec"), true, false, translator);
            Import(SubjInfoXml("t2.xml", "Second"), Path_("t2.norletec"), true, false, translator);

            using (var r = Open(Path_("t2.norletec")))
                Assert.Equal("Second", r.ReadTagData(@"\DATA\SUBJINFO\SUBJECT\CITY.1"));
        }

        [Fact]
        public void ToNorletec_ResolvesFormNamesToIdsAndSkipsUnknownForms()
        {
            // "photopage1" is no form id: it matches PHT3's second command-line argument, and its
            // first page uses the first variant, whose command line names the P1A images.
            var xml = WriteXml("p.xml", "SUBJINFO", "<form name=\"photopage1\">" + Tag("PAGE_NOTE.1", "Front") + Tag("PHOTO.1", Redirect("k1")) + Tag("PHOTO_2_LINE.1", "Porch") + "</form>" +
                "<form name=\"nosuchform\">" + Tag("X.1", "x") + "</form>", Attachment("k1", Img, Thumb));
            var report = Path_("p.norletec");

            var translator = Translator();
            Import(xml, report, true, false, translator);

            Assert.Contains(translator.Messages, m => m.Text.Contains("nosuchform"));
            using (var r = Open(report))
            {
                Assert.Equal("Front", r.ReadTagData(@"\DATA\PHOTOPAGE1\PAGE_NOTE.1"));
                // With %NUM% as 1, P1A%NUM% in the variant's command line gives the storage name
                // P1A1.
                Assert.Equal("P1A1", r.ReadTagData(@"\DATA\PHOTOPAGE1\PHOTO.1"));
                Assert.Equal(Img, r.ReadAllBytes(@"\IMAGES\P1A1\IMAGE"));
                Assert.Contains("PHT3", Monikers(r));
            }

            // Extra photo pages go to the next page after those in the pack.
            Assert.True(Translator().ToNorletec(xml, report, new NorletecXmlTranslatorOptions { XmlImportExtraPhotosAreAdded = true }).Successful);
            using (var r = Open(report))
            {
                Assert.Equal("Front", r.ReadTagData(@"\DATA\PHOTOPAGE2\PAGE_NOTE.1"));
                // The second page uses PHT3_2, whose command line gives P2A%NUM%, so the image
                // goes to P2A2.
                Assert.Equal(Img, r.ReadAllBytes(@"\IMAGES\P2A2\IMAGE"));
                // The second page's lines follow the first page's three.
                Assert.Equal("Porch", r.ReadTagData(@"\DATA\PHOTOPAGE2\PHOTO_2_LINE.4"));
            }
        }

        [Fact]
        public void ToNorletec_ExtraSupplementalPageGoesToTheNextFreeInstance()
        {
            // A replicated text page, listed, whose command line numbers each page TXTPAGE1,
            // TXTPAGE2 and so on.
            WriteForm(_forms, "TXT2R", "TXT2R,TXTPAGE%NUM%", true, true, Field(@"\DATA\@1\NOTE.1", Text));
            var report = Path_("x2.norletec");
            Import(WriteXml("x2a.xml", "SUBJINFO", "<form name=\"txtpage1\">" + Tag("NOTE.1", "First") +
                "<section name=\"P1\" number=\"0\" type=\"other\">" + Tag("NOTE.1", "Side") + "</section></form>"), report, true);

            var xml = WriteXml("x2b.xml", "SUBJINFO", "<form name=\"txtpage1\">" + Tag("NOTE.1", "Second") + "</form>");
            // The extra-supplemental option puts the second document's page into the next free
            // instance instead of over TXTPAGE1.
            Assert.True(Translator().ToNorletec(xml, report, new NorletecXmlTranslatorOptions { XmlImportExtraSupplementalFormsAreAdded = true }).Successful);

            using (var r = Open(report))
            {
                Assert.Equal("First", r.ReadTagData(@"\DATA\TXTPAGE1\NOTE.1"));
                Assert.Equal("Second", r.ReadTagData(@"\DATA\TXTPAGE2\NOTE.1"));
                // A group name shorter than the page prefix is written as it is.
                Assert.Equal("Side", r.ReadTagData(@"\DATA\TXTPAGE1\P1\NOTE.1"));
                // The pack holds one entry per page instance, in order.
                Assert.Equal(new[] { "TXTPAGE1", "TXTPAGE2" }, r.DefaultConfigIniFile.PakEntryList.Select(p => p.CommandLineText.ToUpper()));
            }
        }

        [Fact]
        public void ToNorletec_SketchWritesTheDrawingAndItsImageUnderTheFormatsName()
        {
            // A sketch attachment carries a preview image and the drawing in a named format.
            var xml = WriteXml("s.xml", "SUBJINFO", "<form name=\"SKETCH\">" + Tag("SKETCH_IMG.1", Redirect("k1")) + "</form>",
                "<attachment key=\"k1\"><image id=\"1\"><binary>" + Convert.ToBase64String(Img) + "</binary></image><sketch format=\"Apex 3\"><binary>" +
                Convert.ToBase64String(Thumb) + "</binary></sketch></attachment>");
            var report = Path_("s.norletec");

            Import(xml, report, true);

            using (var r = Open(report))
            {
                // The tag value and the drawing's storage name are built from the sketch format's
                // name.
                Assert.Equal("eServices.Apex 3.Sketch.1", r.ReadTagData(@"\DATA\SKETCH\SKETCH_IMG.1"));
                Assert.Equal(Thumb, r.ReadAllBytes(@"\DRAWINGS\eServices.Apex 3.Sketch.1"));
                // The preview image is stored under WMF with the same name in upper case.
                Assert.Equal(Img, r.ReadAllBytes(@"\DRAWINGS\WMF\ESERVICES.APEX 3.SKETCH.1"));
            }
        }

        [Fact]
        public void FromNorletec_WritesFormsSectionsTagsAndImagesThatImportReadsBack()
        {
            var report = Path_("x.norletec");
            Import(SubjInfoXml("x.xml", "Springfield", Tag("FILE_NO.1", "F-7")), report, true);
            using (var r = Open(report))
            {
                // Adds a photo tag and its storages by hand, because the imported XML had no
                // attachment.
                r.WriteTagData(@"\DATA\SUBJINFO\PHOTO.1", "SUBJ_PHOTO1", FieldFlags.Image, FieldFormat.Invalid);
                r.WriteAllBytes(@"\IMAGES\SUBJ_PHOTO1\IMAGE", Img);
                r.WriteAllBytes(@"\IMAGES\SUBJ_PHOTO1\THUMBNAIL", Thumb);
            }
            var xml = Path_("out.xml");

            var translator = Translator();
            // Export writes the report's forms, sections, tags and images into the exchange XML.
            var result = translator.FromNorletec(report, xml, new NorletecXmlTranslatorOptions());

            Assert.True(result.Successful, string.Join(" | ", translator.Messages.Select(m => m.Text)));
            // Exported form names are lower case.
            var section = XDocument.Load(xml).Descendants("form").Single(f => (string)f.Attribute("name") == "subjinfo").Element("section");
            Assert.Equal("SUBJECT", (string)section.Attribute("name"));
            Assert.Equal("subject", (string)section.Attribute("type"));
            var back = Path_("back.norletec");
            // Importing the exported file again must give back the same tags and images.
            Import(xml, back, true);
            using (var r = Open(back))
            {
                Assert.Equal("Springfield", r.ReadTagData(@"\DATA\SUBJINFO\SUBJECT\CITY.1"));
                Assert.Equal("F-7", r.ReadTagData(@"\DATA\SUBJINFO\FILE_NO.1"));
                Assert.Equal(Img, r.ReadAllBytes(@"\IMAGES\SUBJ_PHOTO1\IMAGE"));
                Assert.Equal(Thumb, r.ReadAllBytes(@"\IMAGES\SUBJ_PHOTO1\THUMBNAIL"));
            }
        }

        [Fact]
        public void ImageUtils_ImportsOnlyPhotoAndMapPages()
        {
            var xml = WriteXml("i.xml", "SUBJINFO",
                "<form name=\"subjectphotopage\">" + Tag("FRONT.1", Redirect("k1")) + Tag("NOTE.1", "skipped") + "</form>" +
                "<form name=\"photopage\">" + Tag("PHOTO.1", Redirect("k2")) + "</form>" +
                "<form name=\"SUBJINFO\">" + Tag("PHOTO.1", Redirect("k1")) + "</form>",
                Attachment("k1", Img, Thumb) + Attachment("k2", Thumb, Img));
            var report = Path_("i.norletec");
            var utils = new Xml2NorletecImageUtils(_factory);
            // Without IncludeImages nothing is written, so the report's pack stays empty.
            Assert.True(utils.ToNorletec(xml, report, new NorletecXmlImageUtilsOptions { OverwriteNorletecFile = true }).Successful);
            using (var r = Open(report))
                Assert.Empty(Monikers(r));

            // Only the photo pages are imported: subjectphotopage resolves to SUB3 and photopage
            // to PHT3. The NOTE tag and SUBJINFO's photo are not written.
            var result = utils.ToNorletec(xml, report, new NorletecXmlImageUtilsOptions { OverwriteNorletecFile = true, IncludeImages = true });

            Assert.True(result.Successful, string.Join(" | ", utils.Messages.Select(m => m.Text)));
            using (var r = Open(report))
            {
                Assert.Equal(new[] { "PHT3", "SUB3" }, Monikers(r).OrderBy(m => m));
                Assert.Equal("SUBJFRONT", r.ReadTagData(@"\DATA\SUB3\FRONT.1"));
                Assert.Equal(Img, r.ReadAllBytes(@"\IMAGES\SUBJFRONT\IMAGE"));
                // k2 swaps the two byte arrays, so Thumb is the image stored for the photo page.
                Assert.Equal(Thumb, r.ReadAllBytes(@"\IMAGES\P1A1\IMAGE"));
                Assert.Equal("", r.ReadTagData(@"\DATA\SUBJINFO\PHOTO.1"));
            }

            // A page name in mixed case is taken too, and a form already in the pack is not added again.
            xml = WriteXml("i2.xml", "SUBJINFO", "<form name=\"SubjectPhotoPage\">" + Tag("FRONT.1", Redirect("k2")) + "</form>", Attachment("k2", Thumb, Img));
            // No overwrite this time, so the report from the previous import is updated in place.
            Assert.True(utils.ToNorletec(xml, report, new NorletecXmlImageUtilsOptions { IncludeImages = true }).Successful);
            using (var r = Open(report))
            {
                Assert.Equal(Thumb, r.ReadAllBytes(@"\IMAGES\SUBJFRONT\IMAGE"));
                // SUB3 is already in the pack, so it is not added a second time.
                Assert.Single(Monikers(r), "SUB3");
            }
        }

        [Fact]
        public void FormIdMap_TheLongerOfTwoNamesSharingAStartGivesItsOwnId()
        {
            // TXT2CRL2 and TXT2CR2 share the start TXT2CR, and each maps to the longest id it
            // starts with.
            Assert.Equal("TXT2CRL", NorletecXmlFormIdMap.GetNorletecFormId("TXT2CRL2"));
            Assert.Equal("TXT2CR", NorletecXmlFormIdMap.GetNorletecFormId("TXT2CR2"));
        }

        [Fact]
        public void XmlUtils_AddPackElementAndMergePacksCopyPackEntries()
        {
            var report = Path_("k.norletec");
            Import(SubjInfoXml("k.xml", "Springfield"), report, true);
            // NOFORM has no definition in the forms folder, so merging only adds SUB3.
            var xml = WriteXml("pack.xml", "SUBJINFO", "<form name=\"SUB3\" /><form name=\"NOFORM\" />");
            var utils = new NorletecXmlUtils(_factory);

            // Writes the report's current pack into the XML as one pack-entry, then merges the
            // XML's forms into the report's pack.
            utils.AddPackElement(xml, report);
            utils.MergePacks(xml, report);

            var entry = XDocument.Load(xml).Descendants("pack-entry").Single();
            Assert.Equal("SUBJINFO", (string)entry.Element("form"), StringComparer.OrdinalIgnoreCase);
            using (var r = Open(report))
            {
                Assert.Equal(new[] { "SUBJINFO", "SUB3" }, Monikers(r));
                // The merged entry's command line is SUB3's design command line without its first
                // item.
                Assert.Equal("SUB3,SUBJFRONT", r.DefaultConfigIniFile.PakEntryList.Last().CommandLineText);
            }
        }
    }
}
