/*
 * Tests of the report file through ReportFile, each on a fresh temporary path from the fixture.
 * Most tests write inside one using block, dispose the ReportFile, then reopen the same path with
 * the one-argument constructor, so every assertion after the reopen proves that data reached the
 * file. Tags are named by full \DATA paths or by paths relative to \DATA, storages are walked
 * through CWD, ChDir and the find calls, and the settings files are written back when the report
 * closes. The licence switch is static and shared by every test, so the one test that turns it off
 * restores it in a finally.
 */
using System.IO;
using System.Linq;
using System.Text;
using NORLETEC.Framework;
using NORLETEC.Framework.FileSystem;
using NORLETEC.Framework.InteropServices;
using NORLETEC.RapidFileX.Interop;
using Xunit;

namespace NORLETEC.Tests
{
    /// <summary>
    /// The report file (a compound file) through ReportFile: tags, streams, the storage tree, the
    /// settings files inside it and the font table.
    /// </summary>
    public class ReportFileTests : ReportFileFixture
    {
        /// <summary>
        /// Both tag path forms name the same tag: a path without a leading backslash resolves under
        /// \DATA, so "FORM\SUBJECT\STATE.1" is read back as "\DATA\FORM\SUBJECT\STATE.1".
        /// </summary>
        [Fact]
        public void TagsWrittenInEitherPathFormReadBackAfterReopenAndAreFoundAndDeleted()
        {
            using (ReportFile report = Create())
            {
                report.WriteTagData(@"\DATA\FORM\SUBJECT\CITY.1", "Springfield");
                report.WriteTagData(@"FORM\SUBJECT\STATE.1", "IL");
                Assert.Equal("IL", report.ReadTagData(@"\DATA\FORM\SUBJECT\STATE.1"));
            }
            // The one-argument constructor opens the existing file, so these reads only pass if
            // the tags were saved when the first ReportFile was disposed.
            using (ReportFile report = new ReportFile(_path))
            {
                Assert.Equal("Springfield", report.ReadTagData(@"FORM\SUBJECT\CITY.1"));
                Assert.Equal("IL", report.ReadTagData(@"FORM\SUBJECT\STATE.1"));
                // A tag that was never written reads back as an empty string, not as null and not
                // as an exception.
                Assert.Equal(string.Empty, report.ReadTagData(@"FORM\SUBJECT\ZIP.1"));
                // With CWD at \DATA, HasTag still finds a relative path, and CWD reports the
                // folder without a trailing backslash.
                report.ChDir(@"\DATA");
                Assert.True(report.HasTag(@"FORM\SUBJECT\CITY.1"));
                Assert.Equal(@"\DATA", report.CWD);
                report.DeleteTag(@"\DATA\FORM\SUBJECT\CITY.1");
                // Deleting a tag that is already gone does not throw; the second call must be
                // harmless.
                report.DeleteTag(@"\DATA\FORM\SUBJECT\CITY.1");
                Assert.False(report.HasTag(@"\DATA\FORM\SUBJECT\CITY.1"));
            }
        }

        [Fact]
        public void TagFlagsAndFormatReadBackThroughTagInfo()
        {
            using (ReportFile report = Create())
            {
                // NumericCostApproach sets bits in both Flags and FlagsEx, so both words are
                // checked below against the raw numbers the file stores.
                report.WriteTagData(@"FORM\SUBJECT\PRICE.1", "12.50", FieldFlags.NumericCostApproach, FieldFormat.Dollar | FieldFormat.Right, 2);
                ITagInfo info = report.ReadTagInfo(@"FORM\SUBJECT\PRICE.1", TagOptions.TagStream);
                Assert.Equal("12.50", info.DataStream.TagData);
                Assert.Equal(0x0008, info.DataStream.Flags);
                Assert.Equal(0x0010, info.DataStream.FlagsEx);
                Assert.Equal(0x2012, info.DataStream.Format);

                // A stream built by hand and written with WriteTagInfo must give back its text,
                // flags, format and font. ReadTagData must also see the same text through the
                // plain tag call.
                NORLETECCompoundStream stream = new NORLETECCompoundStream();
                stream.TagData = "North";
                stream.Flags = 0x0003;
                stream.Format = 0x3000;
                stream.Font = 2;
                TagInfo written = new TagInfo { DataStream = stream };
                report.WriteTagInfo(@"FORM\SUBJECT\SIDE.1", written, TagOptions.TagStream);
                ITagInfo read = report.ReadTagInfo(@"\DATA\FORM\SUBJECT\SIDE.1", TagOptions.TagStream);
                Assert.Equal("North", read.DataStream.TagData);
                Assert.Equal(0x0003, read.DataStream.Flags);
                Assert.Equal(0x3000, read.DataStream.Format);
                Assert.Equal(2, read.DataStream.Font);
                Assert.Equal("North", report.ReadTagData(@"FORM\SUBJECT\SIDE.1"));

                // DataLength counts bytes under Encoding.Default, not characters, so the check
                // uses GetByteCount on a string with a non-ASCII letter.
                report.WriteTagInfo(@"FORM\SUBJECT\CITY.1", new TagInfo { DataStream = new NORLETECCompoundStream { TagData = "Zürich" } }, TagOptions.TagStream);
                Assert.Equal("Zürich", report.ReadTagData(@"FORM\SUBJECT\CITY.1"));
                Assert.Equal(Encoding.Default.GetByteCount("Zürich"), report.ReadTagInfo(@"FORM\SUBJECT\CITY.1", TagOptions.TagStream).DataStream.DataLength);
            }
        }

        [Fact]
        public void StreamsAndBytesReadBackAfterReopen()
        {
            // The 5000 bytes repeat 0 to 255, so the content is compared and not only the length.
            byte[] bytes = Enumerable.Range(0, 5000).Select(i => (byte)i).ToArray();
            using (ReportFile report = Create())
            {
                report.WriteAllBytes(@"\IMAGES\PHOTO1", bytes);
                report.WriteStream(new NORLETECCompoundStream(@"\NOTES\TEXT", "hello"));
                // A second write to the same stream path replaces the first, so "hi" is read back
                // rather than "hello".
                report.WriteStream(new NORLETECCompoundStream(@"\NOTES\TEXT", "hi"));
                // After Write the MemoryStream's position is at its end, yet exactly those 100
                // bytes are expected back, so the data is taken whatever the position is.
                MemoryStream written = new MemoryStream();
                written.Write(bytes, 0, 100);
                report.WriteStream(new NORLETECCompoundStream(@"\NOTES\RAW", written));
            }
            using (ReportFile report = new ReportFile(_path))
            {
                Assert.Equal(bytes, report.ReadAllBytes(@"\IMAGES\PHOTO1"));
                Assert.Equal(5000, report.GetStreamLength(@"\IMAGES\PHOTO1"));
                Assert.Equal(bytes.Take(100), report.ReadAllBytes(@"\NOTES\RAW"));
                Assert.Equal("hi", report.ReadStream(@"\NOTES\TEXT").TextData);
                // A missing stream gives an object whose RawData is null, not a null result.
                Assert.Null(report.ReadStream(@"\NOTES\MISSING").RawData);
                // A path under a storage that does not exist only has to give a length of zero or
                // less.
                Assert.True(report.GetStreamLength(@"\NOWHERE\MISSING") <= 0);
            }
        }

        [Fact]
        public void StorageTreeIsWalkedAndChanged()
        {
            using (ReportFile report = Create())
            {
                // A new file starts with CWD at the root.
                Assert.Equal("\\", report.CWD);
                // One MkDir call creates every missing storage along the path.
                Assert.True(report.MkDir(@"\PICKLIST\FORM1\SUB"));
                report.WriteAllBytes(@"\PICKLIST\FORM1\A.1", new byte[] { 1 });
                report.WriteAllBytes(@"\PICKLIST\FORM1\SUB\B.1", new byte[] { 2 });
                Assert.True(report.ChDir(@"\PICKLIST\FORM1"));
                Assert.Equal(@"\PICKLIST\FORM1", report.CWD);
                Assert.True(report.ChDir(".."));
                Assert.Equal(@"\PICKLIST", report.CWD);
                // A failed ChDir returns false and leaves CWD where it was.
                Assert.False(report.ChDir(@"\NOPE"));
                Assert.Equal(@"\PICKLIST", report.CWD);

                // The pattern "*" is searched in CWD (\PICKLIST), and the Directory flag limits
                // hits to storages. FindNext returns an empty string once no match is left.
                Assert.Equal("FORM1", report.FindFirst("*", FindFirstFlags.Directory));
                Assert.Equal(string.Empty, report.FindNext());
                // With IncludeSubFolders, hits are returned relative to the folder searched,
                // descending into SUB after the files of FORM1.
                Assert.Equal(@"FORM1\A.1", report.FindFirst(@"\PICKLIST\*", FindFirstFlags.File | FindFirstFlags.IncludeSubFolders));
                Assert.Equal(@"FORM1\SUB\B.1", report.FindNext());
                Assert.Equal(string.Empty, report.FindNext());

                Assert.Equal(new[] { "A.1" }, report.GetStreamNames(@"\PICKLIST\FORM1"));
                // Without the recursive flag only direct streams are listed; with it, streams of
                // substorages appear as relative paths.
                Assert.Equal(new[] { "A.1", @"SUB\B.1" }, report.GetStreamNames(@"\PICKLIST\FORM1", "*", true));
                Assert.Equal(new[] { "SUB" }, report.GetStorageNames(@"\PICKLIST\FORM1"));
                Assert.True(report.ChDir(@"\PICKLIST\FORM1\SUB"));
                Assert.True(report.HasFolder(@"\PICKLIST\FORM1\SUB"));
                Assert.True(report.HasFolder(@"\PICKLIST"));
                Assert.False(report.HasFolder(@"\PICKLIST\FORM2"));
                Assert.Equal(@"\PICKLIST\FORM1\SUB", report.CWD);

                // Rename takes a full path and a bare new name. The renamed storage keeps its
                // contents, so reads go through FORM2 afterwards, and renaming the old name a
                // second time fails.
                Assert.True(report.Rename(@"\PICKLIST\FORM1", "FORM2"));
                Assert.True(report.Rename(@"\PICKLIST\FORM2\A.1", "C.1"));
                Assert.False(report.Rename(@"\PICKLIST\FORM1", "FORM3"));
                Assert.Equal(new byte[] { 2 }, report.ReadAllBytes(@"\PICKLIST\FORM2\SUB\B.1"));
                Assert.Equal(new byte[] { 1 }, report.ReadAllBytes(@"\PICKLIST\FORM2\C.1"));

                // RmDir removes the storage with everything under it, leaving the root without
                // storages.
                Assert.True(report.RmDir(@"\PICKLIST"));
                Assert.False(report.HasFolder(@"\PICKLIST"));
                Assert.Empty(report.GetStorageNames("\\"));
            }
        }

        /// <summary>
        /// Edits to the configuration, options and pre-pop settings are written on dispose, without
        /// a Save call.
        /// </summary>
        [Fact]
        public void ConfigOptionsAndPrePopIniAreSavedOnCloseAndReadBack()
        {
            using (ReportFile report = Create())
            {
                IConfigIniFile config = report.DefaultConfigIniFile;
                config.Primary = "FORM1";
                config.PakEntryList.Add(new PakEntry("FORM1,one"));
                config.PakEntryList.Add(new PakEntry("FORM2,two"));
                // Trace: after the two adds the list is FORM1, FORM2. The insert makes it COVER,
                // FORM1, FORM2, and RemoveAt(1) drops FORM1.
                config.PakEntryList.Insert(0, new PakEntry("COVER,zero"));
                config.PakEntryList.RemoveAt(1);
                Assert.True(config.Dirty);
                report.OptionsIniFile.Global.PrintPhotoBox = false;
                report.OptionsIniFile.Global.PhotoSize = PhotoSize.ThreeByFive;
                // The third insert differs from the first only in case, so it takes over slot 1
                // with its own spelling. B stays in slot 2 and no slot 3 is made.
                report.PrePopIniFile.InsertPrePop(@"C:\PREPOP\A", true, false);
                report.PrePopIniFile.InsertPrePop(@"C:\PREPOP\B", false, true, false, true);
                report.PrePopIniFile.InsertPrePop(@"c:\prepop\a", false, false);
                // Brackets and a non-ASCII letter in values must survive the write and the reread
                // of the settings file.
                config.WriteValue("Report", "Title", "Appraisal [draft]");
                config.WriteValue("Report", "City", "Zürich");
            }
            using (ReportFile report = new ReportFile(_path))
            {
                IConfigIniFile config = report.DefaultConfigIniFile;
                // Setting Primary is read back here through MainForm.
                Assert.Equal("FORM1", config.MainForm);
                Assert.Equal(new[] { "COVER,zero", "FORM2,two" }, Enumerable.Range(0, config.PakEntryList.Count).Select(i => config.PakEntryList[i].CompleteEntry));
                // A freshly loaded configuration is not dirty.
                Assert.False(config.Dirty);
                Assert.Equal("Appraisal [draft]", config.GetValue("Report", "Title", string.Empty));
                Assert.Equal("Zürich", config.GetValue("Report", "City", string.Empty));
                Assert.False(report.OptionsIniFile.Global.PrintPhotoBox);
                Assert.Equal(PhotoSize.ThreeByFive, report.OptionsIniFile.Global.PhotoSize);
                IPrePopIniFile prePop = report.PrePopIniFile;
                Assert.Equal(@"c:\prepop\a", prePop.GetValue("PrePop", "1", string.Empty));
                Assert.Equal(@"C:\PREPOP\B", prePop.GetValue("PrePop", "2", string.Empty));
                Assert.Equal(string.Empty, prePop.GetValue("PrePop", "3", string.Empty));
                // The per-path options are stored in a section named by the pre-pop path itself.
                Assert.Equal("1", prePop.GetValue(@"C:\PREPOP\B", "IterateSubFolders", string.Empty));
                Assert.Equal("1", prePop.GetValue(@"C:\PREPOP\B", "DoAlways", string.Empty));
            }
        }

        [Fact]
        public void SavedFontsReadBack()
        {
            ReportFontInfo courier = new ReportFontInfo
            {
                ReferenceCount = 3,
                LogFont = new LOGFONT { lfHeight = -24, lfWeight = 700, lfItalic = 1, lfCharSet = 1, lfPitchAndFamily = 49, lfFaceName = "Courier New" },
                Color = System.Drawing.Color.FromArgb(0x11, 0x22, 0x33)
            };
            using (ReportFile report = Create())
            {
                // A new file already holds a default Arial font at index 0, so Add returns 1 for
                // the first added font.
                Assert.Equal("Arial", report.FontInfo[0].LogFont.lfFaceName);
                Assert.Equal(1, report.FontInfo.Add(courier));
                // The font table is written only by this explicit call.
                report.SaveFontInfo();
            }
            using (ReportFile report = new ReportFile(_path))
            {
                IFontInfo fonts = report.FontInfo;
                Assert.Equal(2, fonts.Count);
                Assert.Equal("Arial", fonts[0].LogFont.lfFaceName);
                // The default font's colour is black.
                Assert.Equal(System.Drawing.Color.Black.ToArgb(), fonts[0].Color.ToArgb());
                Assert.True(courier.LogFont.IsMatch(fonts[1].LogFont));
                Assert.Equal(3, fonts[1].ReferenceCount);
                Assert.Equal(courier.Color.ToArgb(), fonts[1].Color.ToArgb());
            }
        }

        /// <summary>
        /// A plain text file and a missing file both fail to open with the same exception type.
        /// </summary>
        [Fact]
        public void RefusedLicenceOrUnreadableFileThrows()
        {
            File.WriteAllText(_path + ".old", "RAPID! legacy report");
            Assert.Throws<NORLETECCompoundFileException>(() => new ReportFile(_path + ".old"));
            Assert.Throws<NORLETECCompoundFileException>(() => new ReportFile(_path + ".missing"));
            // With the licence switch off, creating the file throws.
            RapidFileClass.AcceptLicenseInTests = false;
            try
            {
                Assert.Throws<NORLETECCompoundFileException>(() => new ReportFile(_path, LegacyOpenFlags.CreateReadWrite));
                // Pending finalizers run while the switch is still off, before the finally turns
                // it back on.
                System.GC.Collect();
                System.GC.WaitForPendingFinalizers();
            }
            finally
            {
                RapidFileClass.AcceptLicenseInTests = true;
            }
        }
    }
}
