/*
 * Tests the CommServices registry options, licence tracker and rules engine against the real
 * registry, an in-memory licence document and a rules file written into the fixture's folder. Each
 * test gets a TestOptions with a vendor name of its own, and Dispose deletes that vendor's keys in
 * both hives together with the install key, so no registry state passes from one test to the next.
 * SetBaseFolder writes the install key that moves the base folder, and WriteRules uses it to point
 * the rules engine at the rules file it writes before creating a report.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using NORLETEC.CommServices;
using NORLETEC.CommServices.Licensing;
using NORLETEC.CommServices.Rules;
using NORLETEC.Framework.External;
using NORLETEC.Framework.FileSystem;
using Xunit;

namespace NORLETEC.Tests
{
    public class CommServicesTests : ReportFileFixture
    {
        private const string InstallKey = @"SOFTWARE\NORLETEC\NORLETEC Collection For Windows 32";

        private readonly TestOptions _options = new TestOptions();

        /// <summary>
        /// DeleteSubKeyTree with false does not throw when a key is absent, so cleanup works
        /// whether or not the test wrote that key; removing the install key lets a later test read
        /// the default base folder again.
        /// </summary>
        public override void Dispose()
        {
            Registry.CurrentUser.DeleteSubKeyTree(_options.BaseRegistryKey, false);
            Registry.LocalMachine.DeleteSubKeyTree(_options.BaseRegistryKey, false);
            Registry.LocalMachine.DeleteSubKeyTree(InstallKey, false);
            base.Dispose();
        }

        /// <summary>A caller's options: its own vendor name, register steps and values.</summary>
        private class TestOptions : NORLETEC.CommServices.RegistryOptions
        {
            /// <summary>
            /// A new Guid per instance gives each test its own key under the vendor name, so values
            /// written by another test are not read here.
            /// </summary>
            private readonly string _vendor = "Test" + Guid.NewGuid().ToString("N");
            public TestOptions() : base(new Logger()) { }
            public override string VendorName { get { return _vendor; } }
            /// <summary>
            /// Register writes Registered=Yes unencrypted and unregister deletes it; the first test
            /// uses this pair to see a value appear and then read back as an empty string.
            /// </summary>
            public override void OnRegister() { WriteCurrentUser("Registered", "Yes", false); }
            public override void OnUnRegister() { DeleteCurrentUser("Registered"); }
            public bool Put(string name, string value, bool encrypt) { return WriteCurrentUser(name, value, encrypt); }
            public string Get(string name, bool decrypt) { return ReadCurrentUser(name, decrypt); }
        }

        /// <summary>The install folder, as the installer configures it.</summary>
        private static void SetBaseFolder(string folder)
        {
            // CreateSubKey also opens the key when it already exists; the System value becomes the
            // options' BaseFolder, as the first test shows by reading it before and after.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(InstallKey))
            {
                key.SetValue("System", folder);
            }
        }

        [Fact]
        public void RegistryOptions_WriteAndReadValuesUnderTheirKey_EncryptedWhereSet_AndFolders()
        {
            _options.OnRegister();
            Assert.Equal("Yes", _options.Get("Registered", false));
            _options.OnUnRegister();
            Assert.Equal(string.Empty, _options.Get("Registered", false));

            Assert.True(_options.Put("UserPassword", "s3cret", true));
            // Reads the raw stored value straight from the registry, under the vendor's key, to
            // check that the encrypted write did not store the plain text.
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\NORLETEC\Common\eServices\" + _options.VendorName))
            {
                Assert.NotEqual("s3cret", key.GetValue("UserPassword"));
            }
            Assert.Equal("s3cret", _options.Get("UserPassword", true));
            // A value that does not decrypt reads empty and keeps the message.
            _options.Put("Plain", "not base64!", false);
            Assert.Equal(string.Empty, _options.Get("Plain", true));
            Assert.StartsWith("An unknown exception occurred", _options.ExceptionMessage);

            // Without the install key the base folder falls back to NORLETEC32 under the 32-bit
            // Program Files folder; after SetBaseFolder the rules folder follows it as Rules under
            // the base folder, while the translators path stays under the common eServices folder.
            Assert.Equal(Path.Combine(FilePathDefaults.ProgramFilesX86, "NORLETEC32"), _options.BaseFolder);
            SetBaseFolder(_dir);
            Assert.Equal(_dir, _options.BaseFolder);
            Assert.Equal(Path.Combine(_dir, "Rules"), _options.RulesFolder);
            Assert.Equal(Path.Combine(FilePathDefaults.CommonACIeServices, "Translators"), _options.TranslatorsPath);
        }

        /// <summary>
        /// Keeps the entries in a list: Find matches on the file Guid alone or together with the
        /// vendor file id, and Purge removes entries whose LastDate lies more than the given number
        /// of days back.
        /// </summary>
        private class MemoryDoc : ILicenseTrackingDoc
        {
            public readonly List<ActionInfo> Infos = new List<ActionInfo>();
            public int ActionInfoCount { get { return Infos.Count; } }
            public void Add(ActionInfo info) { Infos.Add(info); }
            public ActionInfo Find(Guid id) { return Infos.FirstOrDefault(i => i.NorletecFileId == id); }
            public ActionInfo Find(Guid id, string vendorFileId) { return Infos.FirstOrDefault(i => i.NorletecFileId == id && i.VendorFileId == vendorFileId); }
            public void Purge(int days) { Infos.RemoveAll(i => i.LastDate < DateTime.Now.AddDays(-days)); }
            public IEnumerable<ActionInfo> GetAll() { return Infos; }
            public void Delete(Guid id) { Infos.RemoveAll(i => i.NorletecFileId == id); }
        }

        /// <summary>
        /// Load returns the same MemoryDoc every time and Save asserts it is handed that instance,
        /// so Saves counts how often the tracker writes its document.
        /// </summary>
        private class MemoryDocProvider : ILicenseTrackingDocProvider
        {
            public readonly MemoryDoc Doc = new MemoryDoc();
            public int Saves;
            public string DefaultFilePath { get { return "memory"; } }
            public void Save(ILicenseTrackingDoc doc) { Assert.Same(Doc, doc); Saves++; }
            public ILicenseTrackingDoc Load() { return Doc; }
        }

        [Fact]
        public void LicenseTracker_CountsActionsPerReport_AndDropsTheRecordAtItsThreshold()
        {
            var provider = new MemoryDocProvider();
            Guid first = Guid.NewGuid(), second = Guid.NewGuid();
            // With the threshold at 3 the record goes on its third action: Add sets the count to
            // 1, the first Update to 2, and the second Update reaches 3 and removes it.
            var tracker = new LicenseTracker(provider) { ActionCountThreshold = 3 };
            Assert.True(tracker.HasDoc);
            Assert.False(tracker.HasAction(first));

            tracker.Add(first, "V-1", "ordered", Path.Combine(_dir, "subject.zap"));
            tracker.Add(second, "V-2", "ordered", Path.Combine(_dir, "other.zap"));
            ActionInfo info = tracker.Get(first);
            Assert.Equal(1, info.ActionCount);
            Assert.Equal("subject.zap", info.OriginalFilename);

            tracker.Update(first, "V-1b", "revised");
            Assert.Equal(2, info.ActionCount);
            Assert.Equal("revised", info.LastDescription);
            // Update replaces the vendor file id on the same ActionInfo object, so the two-key
            // lookup with the new id finds the instance returned earlier.
            Assert.Same(info, tracker.Get(first, "V-1b"));
            Assert.Equal(2, tracker.GetAllActionInfos().Count());

            tracker.Update(first, "V-1b", "third use");
            Assert.False(tracker.HasAction(first));
            Assert.Equal(new[] { second }, tracker.GetAllActionInfos().Select(i => i.NorletecFileId));

            // A second Dispose must not save again; the provider's counter stays at one.
            tracker.Dispose();
            tracker.Dispose();
            Assert.Equal(1, provider.Saves);
        }

        /// <summary>
        /// Each rule line reads id|severity|tag|check|message, and the report gets only PRICE and
        /// STATE. Against it 1001 and 1005 fail as errors, 1002 fails as a warning because abc is
        /// not numeric, 1003 passes, and 1004 gives the one information message.
        /// </summary>
        private string WriteRules()
        {
            Directory.CreateDirectory(Path.Combine(_dir, "Rules"));
            File.WriteAllLines(Path.Combine(_dir, "Rules", "BASIC.RUL"), new[] {
                "; subject checks",
                "Description=Basic checks",
                @"Rule=1001|Error|\DATA\URAR\SUBJECT\CITY.1|Required|The city is missing.",
                @"Rule=1002|Warning|\DATA\URAR\SUBJECT\PRICE.1|Numeric|The price is not a number.",
                @"Rule=1003|Warning|\DATA\URAR\SUBJECT\STATE.1|Required|The state is missing.",
                @"Rule=1004|Information|\DATA\URAR\SUBJECT\ZIP_CODE.1|Required|No zip code.",
                @"Rule=1005|Error|\DATA\URAR\SUBJECT\ADDRESS.1|Required|The address is missing.",
            });
            SetBaseFolder(_dir);

            using (var file = Create())
            {
                file.WriteTagData(@"\DATA\URAR\SUBJECT\PRICE.1", "abc");
                file.WriteTagData(@"\DATA\URAR\SUBJECT\STATE.1", "CA");
            }
            return _path;
        }

        [Fact]
        public void RulesEngine_RunGivesTheReportsAnalysis()
        {
            string report = WriteRules();

            RuleResults results = RulesEngineFactory.Create(_options, new Logger(), "BASIC").Run(report, "BASIC");

            Assert.Equal("BASIC", results.RuleName);
            Assert.Equal("Basic checks", results.Description);
            // The counts follow from the rules: errors 1001 and 1005 give 2, warning 1002 gives 1,
            // information 1004 gives 1, and there are no custom or acknowledged results.
            Assert.Equal(new[] { 2, 1, 1, 0, 0 }, new[] { results.ErrorCount, results.WarningCount, results.InfoCount, results.CustomCount, results.ResponseAckCount });
            Assert.True(results.PassedNo);
            Assert.False(results.PassedYes);
            Assert.Equal("2 errors, 1 warning and 1 other message.", new ResultsCountsBuilder().Build(results));

            // Run also stores the failing results in the report's analysis data; reopening the
            // file shows the four failing rule ids with their messages, sorted here so the stored
            // order does not matter.
            using (var file = new ReportFile(report))
            {
                var texts = file.AnalysisInfo.TaggedRmResults.SelectMany(t => t.Results).Select(r => r.RuleId + ":" + r.ResponseText);
                Assert.Equal(new[] { "1001:The city is missing.", "1002:The price is not a number.", "1004:No zip code.", "1005:The address is missing." }, texts.OrderBy(t => t));
            }
        }

        [Fact]
        public void RulesEngine_RunAndShowDialog_ShowsTheResultsAndAnswersWithTheOverride()
        {
            string report = WriteRules();
            IRulesEngineAdapter adapter = RulesEngineFactory.Create(_options, new Logger(), RulesEngineAdapterTypes.ReviewMaster);
            string[] shown = null;
            bool overrideVisible = false;
            // A Windows Forms timer ticks on this thread's message loop, which keeps pumping while
            // the modal dialog is shown, so the handler can read the dialog once it is visible,
            // stop itself and press the override button.
            var timer = new Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                RmResultsDialog dialog = Application.OpenForms.OfType<RmResultsDialog>().FirstOrDefault();
                if (dialog == null || !dialog.Visible) return;
                timer.Stop();
                shown = new[] { dialog.NameLabel.Text, dialog.DescriptionLabel.Text, dialog.CountsLabel.Text };
                overrideVisible = dialog.OverrideButton.Visible;
                dialog.OverrideButton.PerformClick();
            };
            timer.Start();

            // With AllowOverride the override button is shown, and clicking it ends
            // RunAndShowDialog with DialogResult.Ignore.
            DialogResult answer = adapter.RunAndShowDialog(report, "BASIC", ResultsDialogOptions.AllowOverride);

            timer.Dispose();
            Assert.Equal(DialogResult.Ignore, answer);
            Assert.True(overrideVisible);
            Assert.Equal(new[] { "BASIC", "Basic checks", "2 errors, 1 warning and 1 other message." }, shown);
        }

        [Fact]
        public void RulesEngine_FailsOnRulesNgAMissingRulesFolderOrAMissingRuleFile()
        {
            // A RulesNg adapter is rejected as an unsupported enum value before any folder is
            // looked at.
            Assert.Throws<InvalidEnumArgumentException>(() => RulesEngineFactory.Create(_options, new Logger(), RulesEngineAdapterTypes.RulesNg));
            // No rules folder under the default base folder: the engine does not initialise.
            SetBaseFolder(Path.Combine(_dir, "none"));
            Assert.Throws<InvalidOperationException>(() => RulesEngineFactory.Create(_options, new Logger(), "BASIC"));

            string report = WriteRules();
            // Once the rules folder exists the BASIC engine initialises, but running a rule set
            // that has no file of that name throws FileNotFoundException.
            Assert.Throws<FileNotFoundException>(() => RulesEngineFactory.Create(_options, new Logger(), "BASIC").Run(report, "MISSING"));
        }
    }
}
