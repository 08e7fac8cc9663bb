// Stand-in for the rules engine COM server (NORLETEC.pdsireviewmaster.Interop.RMasterClass), which
// cannot be had here. Only the calls ReviewMasterAdapter makes: Init(rulesFolder) and
// RunRulesEx(report, ruleFile, form, replIdx), each answering 1 for OK and 0 for a failure.
//
// A rule file is plain text, one entry a line (';' starts a comment):
//   Description=<name of the rule set>          (defaults to the file name without extension)
//   Rule=<id>|<level>|<tag path>|<test>|<message>
// <level> is a name of RMRuleLevels (Warning, Error, Information, Custom, AckResponse); <test> is
// Required (the tag holds no text) or Numeric (the tag holds text that is not a number). A rule
// whose test holds for the report's tag gives one result with the message. The results go into
// the report through RMResultWriter, so AnalysisInfo and RMResultReader read them back; the report
// passes when no rule of level Error fired.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using NORLETEC.Framework;
using NORLETEC.Framework.FileSystem;
using NORLETEC.Framework.Tags;

namespace NORLETEC.pdsireviewmaster.Interop
{
    public class RMasterClass
    {
        private string _rulesFolder;

        public int Init(string rulesFolder)
        {
            if (string.IsNullOrEmpty(rulesFolder) || !Directory.Exists(rulesFolder))
            {
                return 0;
            }
            _rulesFolder = rulesFolder;
            return 1;
        }

        /// <summary>
        /// Runs the rules of ruleFile on the report; a non-empty form limits the run to that form's
        /// tags. The stand-in keeps no copies of a form apart, so replIdx is not used.
        /// </summary>
        public int RunRulesEx(string report, string ruleFile, string form, int replIdx)
        {
            if (null == _rulesFolder)
            {
                return 0;
            }
            try
            {
                if (!Path.IsPathRooted(ruleFile))
                {
                    ruleFile = Path.Combine(_rulesFolder, ruleFile);
                }

                string description = Path.GetFileNameWithoutExtension(ruleFile);
                var rules = new List<string[]>();
                foreach (string rawLine in File.ReadAllLines(ruleFile))
                {
                    string line = rawLine.Trim();
                    if (line.Length == 0 || line.StartsWith(";"))
                    {
                        continue;
                    }
                    int eq = line.IndexOf('=');
                    string key = eq < 0 ? line : line.Substring(0, eq).Trim();
                    string value = eq < 0 ? string.Empty : line.Substring(eq + 1).Trim();
                    if (string.Equals(key, "Description", StringComparison.OrdinalIgnoreCase))
                    {
                        description = value;
                    }
                    else if (string.Equals(key, "Rule", StringComparison.OrdinalIgnoreCase))
                    {
                        string[] parts = value.Split(new[] { '|' }, 5);
                        if (parts.Length != 5)
                        {
                            return 0;
                        }
                        rules.Add(parts);
                    }
                    else
                    {
                        return 0;
                    }
                }

                using (IReportFile reportFile = new ReportFile(report))
                {
                    // Results per tag, in the order of the rule file.
                    var results = new Dictionary<string, RMResultList>(StringComparer.OrdinalIgnoreCase);
                    var tags = new List<string>();
                    bool passed = true;
                    foreach (string[] rule in rules)
                    {
                        int ruleId = int.Parse(rule[0].Trim(), CultureInfo.InvariantCulture);
                        var level = (RMRuleLevels)Enum.Parse(typeof(RMRuleLevels), rule[1].Trim(), true);
                        string tag = rule[2].Trim();
                        string test = rule[3].Trim();

                        var descriptor = new TagNameDescriptor(tag);
                        if (!string.IsNullOrEmpty(form) && !string.Equals(descriptor.FormName, form, StringComparison.OrdinalIgnoreCase))
                        {
                            continue;
                        }

                        string data = reportFile.ReadTagData(tag) ?? string.Empty;
                        bool fired;
                        if (string.Equals(test, "Required", StringComparison.OrdinalIgnoreCase))
                        {
                            fired = data.Trim().Length == 0;
                        }
                        else if (string.Equals(test, "Numeric", StringComparison.OrdinalIgnoreCase))
                        {
                            decimal number;
                            fired = data.Trim().Length > 0 && !decimal.TryParse(data.Trim(), NumberStyles.Number, CultureInfo.InvariantCulture, out number);
                        }
                        else
                        {
                            return 0;
                        }
                        if (!fired)
                        {
                            continue;
                        }

                        if (!results.ContainsKey(tag))
                        {
                            results[tag] = new RMResultList();
                            tags.Add(tag);
                        }
                        results[tag].Add(new RMResult { RuleLevel = level, RuleId = ruleId, ResponseText = rule[4].Trim() });
                        if (RMRuleLevels.Error == level)
                        {
                            passed = false;
                        }
                    }

                    var writer = new RMResultWriter(reportFile, description, ruleFile);
                    foreach (string tag in tags)
                    {
                        writer.WriteRmResultList(new TagNameDescriptor(tag), results[tag]);
                    }
                    writer.FinalizeAnalysis(new Dictionary<RMRuleLevels, string>(), passed);
                    reportFile.WriteTagData(string.Format(@"\ANALYSIS\{0}\RM_TOTAL_RULE_COUNT", description), rules.Count.ToString(CultureInfo.InvariantCulture));
                }
                return 1;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex);
                return 0;
            }
        }
    }
}
