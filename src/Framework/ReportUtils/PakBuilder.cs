/*
 * Builds a report file's pack configuration: it maps each data storage to a form, picks the
 * primary form, sorts entries by weight and writes the Pack and Options sections. CreatePak checks
 * its inputs and runs Process. Process resets the per-run lists, then calls FindDataStorages,
 * DetermineMainForm, DetermineOrder and WriteConfigIni in that order. The public flags are copied
 * into the config options as they stand when CreatePak runs.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using NORLETEC.Framework.Forms;
using NORLETEC.Framework.FileSystem;

namespace NORLETEC.Framework.ReportUtils
{
    internal class PakBuilder : IPakBuilder
    {
        private IReportFile _reportFile;
        private FormsCache _formsCache;
        private List<string> _orphanedDataStorages = new List<string>();
        private List<PakBuilderEntry> _pakBuilderEntries = new List<PakBuilderEntry>();
        /// <summary>
        /// Form id of the first main form found, or empty when there is none.
        /// </summary>
        private string _primaryForm;

        public IFormFileManager FormFileManager { get; set; }
        public bool AssignFileId { get; set; }
        public string PakName { get; set; }
        public string Picklist { get; set; }
        public bool NeedsFormatFlags { get; set; }
        public bool NeedsCompanyInfo { get; set; }
        public bool UpdateAddenda { get; set; }
        public bool NeedsTOC { get; set; }
        public bool PostConvertImport { get; set; }
        public bool VITOrderAccept { get; set; }

        public PakBuilder()
        {
            AssignFileId = true;
            NeedsFormatFlags = false;
            NeedsCompanyInfo = false;
            UpdateAddenda = false;
            NeedsTOC = false;
            PostConvertImport = false;
            VITOrderAccept = true;
        }

        public void CreatePak(IReportFile reportFile)
        {
            if (null == reportFile)
            {
                throw new ArgumentNullException("ReportFile");
            }
            if (null == FormFileManager)
            {
                throw new System.InvalidOperationException("No form file manager was specified.");
            }

            // Refuses a report that already has pack entries, so a pack is only built into an
            // empty section.
            if (0 < reportFile.DefaultConfigIniFile.PakEntryList.Count)
            {
                throw new PakBuilderException("Pack sections contains entries, unable to build pak");
            }

            // The report file and a new forms cache are kept in fields for the Process steps to
            // share.
            _reportFile = reportFile;
            _formsCache = new FormsCache(FormFileManager);
            Process();
        }

        private void WriteConfigIni()
        {
            _reportFile.DefaultConfigIniFile.Primary = _primaryForm;
            // Tokens match in any case, so %PRIMARY% and %Num% are replaced too.
            Regex primaryReplacer = new Regex(@"%primary%", RegexOptions.Compiled | RegexOptions.IgnoreCase);
            Regex numReplacer = new Regex(@"%num%", RegexOptions.Compiled | RegexOptions.IgnoreCase);

            string order = string.Empty;
            int count = 1;

            foreach (PakBuilderEntry entry in _pakBuilderEntries)
            {
                // Entries without a form get no Pack key, so keys stay consecutive: three entries
                // whose last has no form give keys 1 and 2 and the Order value "1,2,".
                if (null != entry.TheForm)
                {
                    string actualCmdLine = entry.TheForm.ActualCommandLine;
                    actualCmdLine = primaryReplacer.Replace(actualCmdLine, _primaryForm);
                    // Iteration is -1 for forms not matched through a %NUM% storage, so the token
                    // then becomes "-1".
                    actualCmdLine = numReplacer.Replace(actualCmdLine, entry.Iteration.ToString());
                    _reportFile.DefaultConfigIniFile.WriteValue("Pack", count.ToString(), actualCmdLine);
                    order += count.ToString() + ",";

                    ++count;
                }
            }

            string lastRuleFileDescription = GetLastRuleFileDescription();    
            WriteOptionsSection(order, lastRuleFileDescription);
        }

        private string GetLastRuleFileDescription()
        {
            string result = string.Empty;
            // Uses the first storage name under \ANALYSIS, or an empty string when there is none.
            string[] names = _reportFile.GetStorageNames(@"\ANALYSIS", "*");
            if (0 < names.Length)
                result = names[0];
            return result;
        }

        private void WriteOptionsSection(string order, string lastRuleFileDescription)
        {
            _reportFile.DefaultConfigIniFile.WriteValue("Options", "Order", order);
            if (AssignFileId)
            {
                // A new GUID is assigned on every build while AssignFileId is set.
                _reportFile.DefaultConfigIniFile.FileId = Guid.NewGuid().ToString();
            }
            _reportFile.DefaultConfigIniFile.PakName = PakName;
            _reportFile.DefaultConfigIniFile.Picklist = Picklist;
            _reportFile.DefaultConfigIniFile.NeedsFormatFlags = NeedsFormatFlags;
            _reportFile.DefaultConfigIniFile.NeedsCompanyInfo = NeedsCompanyInfo;
            _reportFile.DefaultConfigIniFile.UpdateAddenda = UpdateAddenda;
            _reportFile.DefaultConfigIniFile.NeedsTOC = NeedsTOC;
            _reportFile.DefaultConfigIniFile.PostConvertImport = PostConvertImport;
            _reportFile.DefaultConfigIniFile.VITOrderAccept = VITOrderAccept;
            _reportFile.DefaultConfigIniFile.LastRuleFileDescription = lastRuleFileDescription;
        }

        private void Process()
        {
            // Clearing here lets one builder be reused for another report file.
            _orphanedDataStorages.Clear();
            _pakBuilderEntries.Clear();
            _primaryForm = string.Empty;

            FindDataStorages();
            // Runs before sorting, so the primary form is the first main form in storage discovery
            // order, not in sorted order.
            DetermineMainForm();
            DetermineOrder();
            WriteConfigIni();
        }

        // Determines the order in which the forms passed in should be processed
        // in order to yield the proper Primary form and ordering in the HTML and
        // PDF reports.
        private void DetermineOrder()
        {
            // List.Sort is not stable, so entries of equal weight may not keep their discovery
            // order.
            _pakBuilderEntries.Sort((lhs, rhs) => PakBuilderEntry.Compare(lhs, rhs));
        }

        private void DetermineMainForm()
        {
            foreach (PakBuilderEntry entry in _pakBuilderEntries)
            {
                if (null != entry.TheForm && entry.TheForm.Header.IsMain)
                {
                    _primaryForm = entry.TheForm.FormId;
                    break;
                }
            }
        }

        private void FindDataStorages()
        {
            // The ORDER storage, when present, is appended after the \DATA storages.
            List<string> storageNames = new List<string>(_reportFile.GetStorageNames(@"\DATA"));
            if (_reportFile.ChDir(@"\ORDER"))
            {
                storageNames.Add("ORDER");
            }
            foreach (string dataStorage in storageNames)
            {
                // A storage that matches no form still yields an entry, with a null form; it sorts
                // last and writes nothing.
                PakBuilderEntry entry = _formsCache.GetPakBuilderEntry(dataStorage);
                if (null == entry)
                {
                    _orphanedDataStorages.Add(dataStorage);
                }
                else
                {
                    _pakBuilderEntries.Add(entry);
                }
            }
        }
    }

    internal class PakBuilderEntry
    {
        public string DataStorage { get; set; }
        public int Iteration { get; set; }
        public IForm TheForm { get; set; }
        /// <summary>
        /// A lower weight sorts earlier: ORDER 100, main 250, supplemental 500, replicated 750, any
        /// other form 1000, no form 9999.
        /// </summary>
        public int Weight
        {
            get
            {
                if (null == TheForm)
                {
                    return 9999;
                }
                if (0 == string.Compare("ORDER", TheForm.FormId, true))
                {
                    return 100;
                }
                if (TheForm.Header.IsMain)
                {
                    return 250;
                }
                if (TheForm.Header.IsSupplemental)
                {
                    return 500;
                }
                if (TheForm.Header.IsReplicated)
                {
                    return 750;
                }
                return 1000;
            }
        }

        public override string ToString()
        {
            return string.Format("DataStorage: '{0}', Iteration: {1}, TheForm: {2}",
                DataStorage,
                Iteration,
                null == TheForm ? "(null)" : TheForm.FormId
                );
        }

        /// <summary>
        /// Compares weights only, so entries with equal weights compare as equal.
        /// </summary>
        public static int Compare(PakBuilderEntry lhs, PakBuilderEntry rhs)
        {
            if (lhs.Weight < rhs.Weight)
            {
                return -1;
            }
            if (lhs.Weight > rhs.Weight)
            {
                return 1;
            }
            return 0;
        }
    }
}
