/*
 * Tests for the forms layer: building .form files in code, reading them back, listing them,
 * converting them to form definitions, serving those definitions, attaching CSV tag descriptions,
 * and compiling form scripts. BuildForm assembles one page with one section and subsection, a list
 * of drawing commands and three fields, and SaveForm writes it into the fixture's temp folder
 * (_dir). Every test starts from that saved file or that built Form, so the tag names, rectangles
 * and command order set up in BuildForm are the values the assertions check. The service test
 * starts FormsService.exe under mono and always kills it in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using NORLETEC.Framework;
using NORLETEC.Framework.Forms;
using NORLETEC.Framework.Forms.Collections;
using NORLETEC.Framework.Forms.Designer;
using NORLETEC.Framework.Forms.Sky;
using NORLETEC.Framework.SOA;
using Xunit;

namespace NORLETEC.Tests
{
    /// <summary>
    /// Issue 6: .form files, form definitions, the forms service, tag descriptions and form scripts.
    /// Every form file is built here with the Framework's own classes and written by Form.Save.
    /// </summary>
    public class FormsTests : TempFolderFixture
    {
        /// <summary>
        /// Shorthand for a function parameter that carries an integer value of the given parameter
        /// type.
        /// </summary>
        private static IFunctionParam P(ParameterId type, int value) { return new FunctionParam(type, value); }

        /// <summary>
        /// With no parameters this uses the id-only FormFunction constructor rather than passing an
        /// empty array.
        /// </summary>
        private static FormFunction Fx(FormFunctionId id, params IFunctionParam[] ps) { return ps.Length == 0 ? new FormFunction(id) : new FormFunction(id, ps); }

        /// <summary>One page (executive landscape), one section, one subsection with drawing commands and three fields.</summary>
        private static Form BuildForm(string formId)
        {
            // The command line's first item is the form id, and the assertions on FormId further
            // down expect it back.
            var form = new Form(0, formId + " name") { Description = "Form " + formId, CmdLine = formId + ",A,B", ActualCommandLine = formId + ",A,B", Keywords = "kw", CommonRoot = "ROOT" };
            form.Header.Created = new DateTime(2020, 1, 2, 3, 4, 5);
            form.Header.Icon = StockFormIcon.Photo;
            form.Header.IsMain = true;
            // The cast is unchecked so that it still compiles if the enum constant lies outside
            // the range of short, which is the type PageType is stored as.
            var page = new Page(form, 0, "P1") { PageType = unchecked((short)PageType.NORLETEC_PG_EXECUTIVE_LANDSCAPE), VMI = 50, HMI = 30, DPI = 300 };
            // At 300 DPI this area is 2550 / 300 = 8.5 by 3300 / 300 = 11 inches.
            page.SetArea(0, 0, 2550, 3300);
            form.AddPage(page);
            var section = new Section(page, 0, "SUBJECT");
            page.AddSection(section);
            var sub = new SubSection(section, 0, "SS1");
            sub.SetArea(100, 100, 2000, 500);
            section.AddSubSection(sub);

            // The 4 by 3 image goes through PNG bytes so that the Bitmap the command holds is
            // decoded from a stream, as a loaded form's bitmap would be. Its width and height are
            // checked after the round trips.
            Bitmap bitmap;
            using (var png = new MemoryStream())
            {
                using (var raw = new Bitmap(4, 3)) { raw.SetPixel(1, 1, Color.Red); raw.Save(png, ImageFormat.Png); }
                // The MemoryStream is left open on purpose, because GDI+ requires a Bitmap's
                // source stream to stay open for the Bitmap's lifetime.
                bitmap = new Bitmap(new MemoryStream(png.ToArray()));
            }
            // FormFunctions is indexed by function group, so these commands only belong to the
            // DrawText group. The order matters, because the tests compare the command types in
            // this exact sequence.
            sub.FormFunctions[(int)FunctionGroup.DrawText] = new FormFunctionCollection
            {
                Fx(FormFunctionId.SetFont, P(ParameterId.FontType, (int)FontType.HLV8), P(ParameterId.Orientation, 0)),
                Fx(FormFunctionId.SetAbs, P(ParameterId.Int, 100), P(ParameterId.Int, 200)),
                Fx(FormFunctionId.DrawText, new FunctionParam(ParameterId.String, "Caf@@233@@ city")),
                Fx(FormFunctionId.SetCRLF),
                Fx(FormFunctionId.DrawHLine, P(ParameterId.IntHMI, 500), P(ParameterId.Int, 2), P(ParameterId.LineType, (int)LineType.Solid)),
                Fx(FormFunctionId.InsertBMP, new FunctionParam(ParameterId.Bitmap, bitmap)),
            };
            // The index argument sets each field's index and its vertical position, and the third
            // field gets a tag with no path.
            AddField(form, sub, formId + @"\SUBJECT\CITY.1", "City", FieldFlags.Text, 0);
            AddField(form, sub, formId + @"\SUBJECT\PHOTO.1", "", FieldFlags.Image, 1);
            AddField(form, sub, "NOPATH.1", "", FieldFlags.Numeric, 2);
            return form;
        }

        /// <summary>
        /// Registers the field in both the subsection's and the form's list. Its rectangle starts
        /// at y = 300 + 60 * index, so index 1 gives 360.
        /// </summary>
        private static void AddField(Form form, SubSection sub, string tag, string description, FieldFlags flags, short index)
        {
            var field = new Field(tag, description, flags, FieldFormat.Right | FieldFormat.Commas, 0, 0, 0, 0, index);
            field.Positions.Add(new Rectangle(100, 300 + 60 * index, 400, 50));
            sub.Fields.Add(field);
            form.Fields.Add(field);
        }

        /// <summary>
        /// The file name may contain a subfolder, which is created first because Form.Save does not
        /// create missing folders.
        /// </summary>
        private string SaveForm(string formId, string fileName)
        {
            string path = Path.Combine(_dir, fileName);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            BuildForm(formId).Save(path);
            return path;
        }

        [Fact]
        public void FormFile_LoadSaveLoad_KeepsPagesSectionsFieldsAndCommands()
        {
            string first = SaveForm("TESTA", "a.form");
            // Loading through the path constructor reads back everything that BuildForm wrote.
            var form = new Form(first);

            Assert.Equal("TESTA", form.FormId);
            Assert.Equal("Form TESTA", form.Description);
            Assert.Equal(StockFormIcon.Photo, form.Header.Icon);
            Assert.True(form.Header.IsMain);
            var page = form[0];
            Assert.Equal(unchecked((short)PageType.NORLETEC_PG_EXECUTIVE_LANDSCAPE), page.PageType);
            Assert.Equal(300, page.DPI);
            Assert.Equal("SUBJECT", page[0].Name);
            var sub = page[0][0];
            Assert.Equal("SS1", sub.Name);
            Assert.Equal(new Rectangle(100, 100, 2000, 500), sub.AreaRect);
            var commands = sub.FormFunctions[(int)FunctionGroup.DrawText];
            Assert.Equal(new[] { FormFunctionId.SetFont, FormFunctionId.SetAbs, FormFunctionId.DrawText, FormFunctionId.SetCRLF, FormFunctionId.DrawHLine, FormFunctionId.InsertBMP },
                commands.Select(c => c.Type).ToArray());
            Assert.Equal("Caf@@233@@ city", commands[2].Params[0].Value);
            // The HMI length parameter comes back as the plain integer 500.
            Assert.Equal(500, commands[4].Params[0].Value);
            Assert.Equal(4, ((Bitmap)commands[5].Params[0].Value).Width);
            Assert.Equal(new[] { @"TESTA\SUBJECT\CITY.1", @"TESTA\SUBJECT\PHOTO.1", "NOPATH.1" }, sub.Fields.Select(f => f.TagName).ToArray());
            // The description travels in the byte pair encoded field-info block.
            Assert.Equal("City", form.Fields[0].Description);
            Assert.Equal(FieldFlags.Image, form.Fields[1].Flags);
            Assert.Equal(new Rectangle(100, 360, 400, 50), form.Fields[1].Positions.Single());

            // Saving the loaded form must reproduce the first file byte for byte, so nothing is
            // lost or reordered on load.
            string second = Path.Combine(_dir, "b.form");
            form.Save(second);
            Assert.Equal(File.ReadAllBytes(first), File.ReadAllBytes(second));
            // A second save writes the description section once again, not twice.
            form.Save(second);
            Assert.Equal(File.ReadAllBytes(first), File.ReadAllBytes(second));
            // The folder "missing" does not exist, so the save fails with an I/O error.
            Assert.ThrowsAny<IOException>(() => form.Save(Path.Combine(_dir, "missing", "c.form")));
        }

        [Fact]
        public void FormFile_KeepsCountsOver127()
        {
            // This test goes past 127 so that counts which a signed byte could not hold (133
            // fields, 200 positions) are exercised.
            var form = BuildForm("TESTA");
            var sub = (SubSection)form[0][0][0];
            // Adds fields with index 3 to 132, which is 130 new fields, so with BuildForm's three
            // the form has 133.
            for (short i = 3; i < 133; i++)
            {
                AddField(form, sub, @"TESTA\P" + i + @"\CITY.1", "", FieldFlags.Text, i);
            }
            var many = form.Fields[0];
            // The first field already has one rectangle, so adding 199 more gives 200.
            for (int i = 1; i < 200; i++)
            {
                many.Positions.Add(new Rectangle(i, i, 10, 10));
            }
            string path = Path.Combine(_dir, "many.form");
            form.Save(path);

            var back = new Form(path);
            Assert.Equal(133, back.Fields.Count);
            Assert.Equal(200, back.Fields[0].Positions.Count);
            Assert.Equal(@"TESTA\P132\CITY.1", back.Fields[132].TagName);
            var peek = FormPeekInfoFactory.Load(path, true, true);
            // 131 paths: the 130 P3 to P132 paths plus TESTA\SUBJECT. NOPATH.1 adds no path.
            Assert.Equal(131, peek.TagPaths.Count);
            Assert.Equal(@"TESTA\P132\CITY.1", peek.RawFields.Last().TagName);

            // A count over 255 does not fit its byte, so the save fails rather than write a wrong count.
            for (int i = 200; i < 256; i++)
            {
                many.Positions.Add(new Rectangle(i, i, 10, 10));
            }
            Assert.Throws<FormException>(() => form.Save(path));
        }

        [Fact]
        public void FormPeekInfoFactory_ReadsHeaderTagPathsAndRawFields()
        {
            // The two boolean flags are passed as the other peek calls pass them.
            var peek = FormPeekInfoFactory.Load(SaveForm("TESTA", "a.form"), true, true);

            Assert.Equal("TESTA name", peek.Name);
            Assert.Equal("TESTA", peek.FormId);
            Assert.Equal("ROOT", peek.CommonRoot);
            Assert.Equal(new[] { @"TESTA\SUBJECT" }, peek.TagPaths.ToArray());
            // A field stored without a path (index -1) keeps its own name.
            Assert.Equal(new[] { @"TESTA\SUBJECT\CITY.1", @"TESTA\SUBJECT\PHOTO.1", "NOPATH.1" }, peek.RawFields.Select(f => f.TagName).ToArray());
            // A stream of 200 zero bytes is not a form file, so loading it fails with
            // FormException.
            Assert.Throws<FormException>(() => FormPeekInfoFactory.Load(new MemoryStream(new byte[200]), false));
        }

        [Fact]
        public void FormFileManager_FindsFormsByNameFileAndId()
        {
            SaveForm("TESTA", "alpha.form");
            SaveForm("TESTB", Path.Combine("sub", "beta.form"));
            // A file with the .form extension that is not a form. It is counted among the file
            // names but never returned as a form.
            File.WriteAllText(Path.Combine(_dir, "junk.form"), "not a form");

            var manager = new FormFileManager(_dir);
            Assert.Equal("TESTA", manager.GetFormByFormname("alpha").FormId);
            // Lookup by form id ignores case, since "testa" finds TESTA.
            Assert.Equal("TESTA", manager.GetFormByFormId("testa").FormId);
            // Until LookInSubFolders is set, the manager only searches the top folder, so
            // beta.form in "sub" is not found.
            Assert.Null(manager.GetFormByFilename("beta.form"));
            Assert.Null(manager.GetFormByFormId("TESTB"));
            manager.LookInSubFolders = true;
            Assert.Equal("TESTB", manager.GetFormByFilename("beta.form").FormId);
            Assert.Equal("TESTB", manager.GetFormByFormId("TESTB").FormId);
            // The three .form files are alpha, junk and sub\beta.
            Assert.Equal(3, manager.FormFilenames.Length);

            // This manager is built with the extra flag set and never sets LookInSubFolders, so
            // TESTB in the subfolder stays unknown to it.
            var prescanned = new FormFileManager(_dir, true);
            Assert.Equal("TESTA", prescanned.GetFormByFormId("TESTA").FormId);
            Assert.Null(prescanned.GetFormByFormId("TESTB"));
        }

        [Fact]
        public void FormDefinition_FromConvertedForm_RoundTripsJson()
        {
            // The converter reads the saved file and builds a definition whose pages hold drawing
            // elements instead of command lists.
            var def = new FormDefinitionConverter().FromForm(SaveForm("TESTA", "a.form"));

            Assert.Equal("TESTA", def.Info.FormId);
            Assert.True(def.Info.IsMain);
            Assert.Equal(StockFormIcon.Photo, def.Info.Icon);
            var page = def.Pages.Single();
            Assert.Equal(PageType.NORLETEC_PG_EXECUTIVE_LANDSCAPE, page.PageType);
            var text = page.Elements.OfType<TextEle>().Single();
            // The text element's position comes from the preceding SetAbs command (100, 200).
            Assert.Equal(new Point(100, 200), text.Position);
            Assert.True(text.TextExtent > 0, "text is measured");
            // The HLV8 font type of the SetFont command turns into this face name in the page's
            // font table.
            Assert.Equal("NORLETEC SANS NARROW", page.GetLogFont(text).lfFaceName);
            Assert.Equal(500, page.Elements.OfType<HLineEle>().Single().Length);
            Assert.Equal("SS1", page.Sections.Single().SubSections.Single().Name);

            // The definition is serialized to text, written out and read back with FromFile.
            string file = Path.Combine(_dir, "TESTA.formdef");
            File.WriteAllText(file, def.Serialize());
            var back = FormDefinition.FromFile(file);

            var backPage = back.Pages.Single();
            Assert.Equal(page.Elements.Select(e => e.GetType()).ToArray(), backPage.Elements.Select(e => e.GetType()).ToArray());
            // The definition holds the accented text that the form file kept in its marked form.
            Assert.Equal("Café city", backPage.Elements.OfType<TextEle>().Single().Text);
            // Fonts are compared with IsMatch and not by reference, because the deserialized font
            // is a new object.
            Assert.True(backPage.Fonts[0].IsMatch(page.Fonts[0]));
            Assert.Equal(3, backPage.Elements.OfType<BitmapEle>().Single().Bitmap.Height);
            Assert.Equal(PageType.NORLETEC_PG_EXECUTIVE_LANDSCAPE, backPage.PageType);
            Assert.Equal(new[] { @"TESTA\SUBJECT\CITY.1", @"TESTA\SUBJECT\PHOTO.1", "NOPATH.1" }, back.AllFields.Select(f => f.TagName).ToArray());
            Assert.Equal(3, backPage.Sections[0].SubSections[0].Fields.Count());
            Assert.True(back.AllFields.First().Formatting.IsRightJustified);
            // The form has an image field, and the definition reports it as a photo form, but not
            // as a map or sketch form.
            Assert.True(back.IsPhotoForm);
            Assert.False(back.IsMapForm);
            Assert.False(back.IsSketchForm);
        }

        [Fact]
        public void FormDefinition_VerticalBannerAndNonAsciiText()
        {
            var form = BuildForm("TESTA");
            ((SubSection)form[0][0][0]).FormFunctions[(int)FunctionGroup.DrawText] = new FormFunctionCollection
            {
                Fx(FormFunctionId.SetAbs, P(ParameterId.Int, 100), P(ParameterId.Int, 200)),
                Fx(FormFunctionId.DrawBanner, P(ParameterId.BannerType, (int)BannerType.VerticalCenter), P(ParameterId.FontType, (int)FontType.HLV8),
                    P(ParameterId.IntVMI, 50), P(ParameterId.IntHMI, 30), new FunctionParam(ParameterId.String, "V"), P(ParameterId.JustifyType, 0), P(ParameterId.InversionType, 0)),
                Fx(FormFunctionId.DrawText, new FunctionParam(ParameterId.String, "Naïve")),
            };
            var def = new FormDefinitionConverter().FromForm(form);
            // BannerEle is itself a TextEle, so the banner is excluded to find the plain text
            // element.
            var text = def.Pages.Single().Elements.OfType<TextEle>().Single(e => !(e is BannerEle));
            // A vertical banner moves the cursor left by its length and down by its height, as BannerEx and Banner2 do.
            Assert.Equal(new Point(50, 230), text.Position);

            // Non-ASCII characters in the info and in the page text must survive Serialize
            // followed by Deserialize.
            def.Info.Description = "Café €";
            var back = FormDefinition.Deserialize(def.Serialize());
            Assert.Equal("Café €", def.Info.Description);
            Assert.Equal("Naïve", text.Text);
            Assert.Equal("Café €", back.Info.Description);
            Assert.Equal("Naïve", back.Pages[0].Elements.OfType<TextEle>().Single(e => !(e is BannerEle)).Text);
        }

        /// <summary>
        /// Saves the form file under src first, then writes its converted definition as
        /// &lt;formId&gt;.formdef into the folder.
        /// </summary>
        private void WriteDefinition(string formId, string folder)
        {
            var def = new FormDefinitionConverter().FromForm(BuildFormFile(formId));
            File.WriteAllText(Path.Combine(folder, formId + ".formdef"), def.Serialize());
        }

        /// <summary>
        /// Keeps source form files in the src subfolder, away from the folders the factories read.
        /// </summary>
        private string BuildFormFile(string formId)
        {
            return SaveForm(formId, Path.Combine("src", formId + ".form"));
        }

        [Fact]
        public void FormDefinitionFactory_ServesLocalFolder()
        {
            string folder = Path.Combine(_dir, "forms");
            Directory.CreateDirectory(folder);
            // TESTA gets a .form file in the folder. TESTB and PHT3_2 only get .formdef files.
            File.Copy(BuildFormFile("TESTA"), Path.Combine(folder, "TESTA.form"));
            WriteDefinition("TESTB", folder);
            WriteDefinition("PHT3_2", folder);

            // A null client makes the factory serve the local folder through its FormFileManager.
            var factory = new FormDefinitionFactory(null) { FormFileManager = new FormFileManager(folder) };
            // Only TESTA is listed, because the list comes from .form files, yet the definitions
            // without one are still served below.
            Assert.Equal(new[] { "TESTA" }, factory.AllFormDefInfos.Select(i => i.FormId).ToArray());
            Assert.Equal("TESTA", factory.GetFormDefinition("TESTA").Info.FormId);
            Assert.Equal(3, factory.GetFormDefinition("TESTB").AllFields.Count());
            Assert.Null(factory.GetFormDefinition("NONE"));
            // Asking for PHT3 with instance 1 gives the variant definition PHT3_2.
            Assert.Equal("PHT3_2", factory.GetFormDefinition("PHT3", 1).Info.FormId);
            // GetFormName gives a variant name for the replicated PHT3 and keeps TESTB's id as it
            // is.
            Assert.Equal("PHT3_1", factory.GetFormName("PHT3", 4));
            Assert.Equal("TESTB", factory.GetFormName("TESTB", 4));
        }

        [Fact]
        public void FormDefinitionFactory_ServesFormsService()
        {
            string folder = Path.Combine(_dir, "service");
            Directory.CreateDirectory(folder);
            WriteDefinition("TESTB", folder);
            WriteDefinition("PHT3_2", folder);

            // The service process gets the port, the definitions folder and an access key as
            // arguments.
            int port = FreePort();
            var service = Process.Start(new ProcessStartInfo("mono", string.Format("\"{0}\" {1} \"{2}\" secret-key",
                Path.Combine(Path.GetDirectoryName(typeof(FormsTests).Assembly.Location), "FormsService.exe"), port, folder))
            { UseShellExecute = false, RedirectStandardOutput = true });
            try
            {
                // Blocks until the service prints its first line, so the client does not connect
                // before the service is listening.
                Assert.StartsWith("listening", service.StandardOutput.ReadLine());
                string url = "http://127.0.0.1:" + port;
                var client = new FormsServiceRestClient(url, "secret-key");
                // Here the factory gets its definitions from the REST client instead of a local
                // folder.
                var factory = new FormDefinitionFactory(client);

                Assert.Equal(new[] { "PHT3_2", "TESTB" }, factory.AllFormDefInfos.Select(i => i.FormId).ToArray());
                var def = factory.GetFormDefinition("TESTB");
                Assert.Equal(3, def.AllFields.Count());
                Assert.Equal("PHT3_2", factory.GetFormDefinition("PHT3", 1).Info.FormId);
                Assert.Null(factory.GetFormDefinition("NONE"));

                // Definitions are cached until ClearCache.
                File.Delete(Path.Combine(folder, "TESTB.formdef"));
                // The file is gone, yet the same cached object comes back until the client's cache
                // is cleared.
                Assert.Same(def, factory.GetFormDefinition("TESTB"));
                client.ClearCache();
                Assert.Null(factory.GetFormDefinition("TESTB"));

                Assert.Throws<FormsServiceException>(() => new FormsServiceRestClient(url, "wrong").GetFormDefinition("PHT3_2"));
                // A wrong key is answered with 401, which the error carries (not the empty body's parse error).
                var error = Assert.Throws<FormsServiceException>(() => new FormsServiceRestClient(url, "wrong").GetAllFormInfoDtos());
                Assert.Equal(HttpStatusCode.Unauthorized, ((HttpWebResponse)Assert.IsType<WebException>(error.InnerException).Response).StatusCode);
            }
            finally
            {
                // The service is killed and waited for even when an assertion fails, so no process
                // outlives the test.
                service.Kill();
                service.WaitForExit();
            }
        }

        [Fact]
        public void TagDescriptionAttacher_PutsCsvDescriptionsOnFields()
        {
            string formFile = BuildFormFile("TESTA");
            // CSV rows with a quoted description holding a comma and doubled quotes, a blank line,
            // a path written with doubled backslashes, and a row whose path matches no field.
            File.WriteAllText(Path.Combine(_dir, "TESTA.csv"),
                "Form,Path,Tag,Description\r\n" +
                "TESTA,TESTA\\SUBJECT\\,CITY.1,\"City, \"\"town\"\"\"\r\n" +
                "\r\n" +
                "TESTA,TESTA\\\\SUBJECT\\\\,PHOTO.1,Front photo\r\n" +
                "TESTA,OTHER\\,NOPE.1,Unused\r\n");

            var def = new FormDefinitionConverter(new TagDescriptionAttacher(_dir)).FromForm(formFile);

            // Both the quoted row and the doubled-backslash row attach, and NOPATH.1, which has no
            // row, gets an empty description.
            Assert.Equal(new[] { "City, \"town\"", "Front photo", "" }, def.AllFields.Select(f => f.Description).ToArray());

            // Attaching by form id saves the definition back to its file.
            File.WriteAllText(Path.Combine(_dir, "TESTA.formdef"), new FormDefinitionConverter().FromForm(formFile).Serialize());
            // Both folder arguments are the temp folder, where the CSV and the TESTA.formdef
            // written just above sit.
            new TagDescriptionAttacher(_dir, _dir).Attach("TESTA");
            Assert.Equal(new[] { "City, \"town\"", "Front photo", "" },
                FormDefinition.FromFile(Path.Combine(_dir, "TESTA.formdef")).AllFields.Select(f => f.Description).ToArray());
        }

        /// <summary>
        /// Script data source that answers 40 for WIDTH and false for SHOW, and returns the
        /// caller's default for every other name.
        /// </summary>
        private class OptionSource : IScriptDataSource
        {
            public int OptionValue(string name, int defaultValue) { return name == "WIDTH" ? 40 : defaultValue; }
            public bool OptionValue(string name, bool defaultValue) { return name == "SHOW" ? false : defaultValue; }
            public string OptionValue(string name, string defaultValue) { return defaultValue; }
        }

        [Fact]
        public void FormScripts_CompileAndRunUnderMono()
        {
            var builder = new FormScriptBuilder();
            // Each Add call returns the handler's index, which the Call methods use later. Default
            // in the expression is the default value passed here.
            int display = builder.AddOnDisplay("dataSource.OptionValue(\"SHOW\", Default)", true);
            int location = builder.AddOnLocation("new Point(Default.X + 5, Default.Y)", new Point(1, 2));
            int size = builder.AddOnSize("new Size(dataSource.OptionValue(\"WIDTH\", 0), Default.Height)", new Size(3, 4));
            string source = builder.CreateSource("TESTA");

            var host = new FormScriptHost();
            string cwd = Environment.CurrentDirectory;
            // The scripts are compiled with the working directory set to the folder of
            // FormScriptHost's assembly, and the finally block restores it so later tests are
            // unaffected.
            Environment.CurrentDirectory = Path.GetDirectoryName(typeof(FormScriptHost).Assembly.Location);
            try
            {
                var results = host.AddScript("TESTA", source);
                Assert.False(results.Errors.HasErrors, string.Join("\n", results.Errors.Cast<object>()));
                // A source that does not compile is still registered under its name and reports
                // errors instead of throwing.
                Assert.True(host.AddScript("BROKEN", "class {").Errors.HasErrors);
            }
            finally
            {
                Environment.CurrentDirectory = cwd;
            }

            var data = new OptionSource();
            // The form name matches regardless of case. SHOW gives false from the data source.
            Assert.False(host.CallOnDisplay(data, "testa", display));
            // X is 1 + 5 = 6 and Y stays at 2.
            Assert.Equal(new Point(6, 2), host.CallOnLocation(data, "TESTA", location, new Point(1, 2)));
            // The width 40 comes from WIDTH and the height 4 from the default.
            Assert.Equal(new Size(40, 4), host.CallOnSize(data, "TESTA", size, new Size(3, 4)));
            // Index 99 has no handler, and OTHER on the next line is no form, so both return the
            // default passed in.
            Assert.True(host.CallOnDisplay(data, "TESTA", 99, true));
            Assert.Equal(new Point(7, 8), host.CallOnLocation(data, "OTHER", 0, new Point(7, 8)));
            // A script that did not compile gives the defaults.
            Assert.False(host.CallOnDisplay(data, "BROKEN", display, false));
            Assert.Equal(new Point(7, 8), host.CallOnLocation(data, "BROKEN", location, new Point(7, 8)));
            Assert.Equal(new Size(3, 4), host.CallOnSize(data, "BROKEN", size, new Size(3, 4)));
        }
    }
}
