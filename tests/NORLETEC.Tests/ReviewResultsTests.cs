/*
 * Round-trips rule-check results through a report file. WriteRun creates the report with the
 * fixture's Create, writes one result list per tag through RMResultWriter and finalizes the
 * analysis. The tests then reopen the file at _path, or read the still-open report, and compare
 * what AnalysisInfo, ChecklistInfo or RulesResultsFactory return. The checklist test skips the
 * writer and stores a packed binary record itself, so that record's layout must match what
 * ChecklistInfo parses. The acknowledgement test writes its change in one open of the file and
 * checks it in the next.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using NORLETEC.Framework;
using NORLETEC.Framework.FileSystem;
using NORLETEC.Framework.Tags;
using Xunit;

namespace NORLETEC.Tests
{
    /// <summary>
    /// Rule results in a report: written by RMResultWriter, read back through AnalysisInfo,
    /// ChecklistInfo and RulesResultsFactory, with acknowledgements.
    /// </summary>
    public class ReviewResultsTests : ReportFileFixture
    {
        /// <summary>
        /// Written with a leading backslash and a DATA segment; readers report it as
        /// FORM\SUBJECT\CITY.1, which is the name the assertions use.
        /// </summary>
        private const string Tag = @"\DATA\FORM\SUBJECT\CITY.1";

        /// <summary>
        /// Fills the list in argument order; the tests rely on that order surviving into the
        /// read-back results.
        /// </summary>
        private static RMResultList List(params RMResult[] results)
        {
            RMResultList list = new RMResultList();
            foreach (RMResult result in results)
                list.Add(result);
            return list;
        }

        /// <summary>
        /// One rule run: an error with an acknowledgement on CITY, a warning on the order form.
        /// </summary>
        private void WriteRun()
        {
            // Disposing the report before any test reopens it by path means the assertions see
            // what reached the file.
            using (ReportFile report = Create())
            {
                RMResultWriter writer = new RMResultWriter(report, "RULES1", "rules1.rul");
                writer.WriteRmResultList(new TagNameDescriptor(Tag), List(new RMResult
                {
                    RuleLevel = RMRuleLevels.Error, RuleId = 1230045, RuleIdEx = 7, ResponseType = 301,
                    ResponseText = "City is missing", AcknowledgementText = "ack", Acknowledged = true, ResponseItemData = "item"
                }));
                writer.WriteRmResultList(new TagNameDescriptor(@"\ORDER\GENERAL\DUE_DATE.1"), List(new RMResult
                {
                    RuleLevel = RMRuleLevels.Warning, RuleId = 12, ResponseText = "Due date passed"
                }));
                // The dictionary sets a replacement header for the warning level, read back
                // through RuleLevelHeaderOverrides. Passing true makes PassedYes read true, while
                // the false run in the next test gives PassedNo.
                writer.FinalizeAnalysis(new Dictionary<RMRuleLevels, string> { { RMRuleLevels.Warning, "Look at these" } }, true);
            }
        }

        [Fact]
        public void WrittenResultsAndAcknowledgementReadBackThroughAnalysisInfo()
        {
            WriteRun();
            using (ReportFile report = new ReportFile(_path))
            {
                IAnalysisInfo info = report.AnalysisInfo;
                Assert.Equal("RULES1", info.LastRuleFileDescription);
                Assert.Equal("rules1.rul", info.LastRuleFile);
                Assert.Equal(1, info.ErrorCount);
                Assert.Equal(1, info.WarningCount);
                Assert.True(info.PassedYes);
                Assert.False(info.PassedNo);
                Assert.Equal("Look at these", info.RuleLevelHeaderOverrides[RMRuleLevels.Warning]);

                // Sorting by name puts the city tag at index 0 and the due-date tag at index 1.
                ITaggedRMResult[] tagged = info.TaggedRmResults.OrderBy(t => t.TagName).ToArray();
                Assert.Equal(new[] { @"FORM\SUBJECT\CITY.1", @"ORDER\GENERAL\DUE_DATE.1" }, tagged.Select(t => t.TagName));
                IRMResult city = tagged[0].Results.Single();
                Assert.Equal(RMRuleLevels.Error, city.RuleLevel);
                Assert.Equal(1230045, city.RuleId);
                Assert.Equal(7, city.RuleIdEx);
                Assert.Equal("City is missing", city.ResponseText);
                Assert.True(city.Acknowledged);
                Assert.Equal("item", city.ResponseItemData);
                // The text written was "ack", yet the read-back text is expected to begin with
                // this fixed phrase, so only the prefix is pinned.
                Assert.StartsWith("The appraiser acknowledges", city.AcknowledgementText);
                Assert.Equal("Due date passed", tagged[1].Results.Single().ResponseText);

                // Clears the acknowledgement for rule 1230045 on the city tag and stores a user
                // reply. Null is passed for the item data, and the next block expects the earlier
                // "item" to remain, with "now" stored as current data.
                info.WriteAcknowledgement(tagged[0].TagName, 1230045, false, "Not applicable here", null, "now");
            }
            // Reopening shows the change reached the file, not just the in-memory model.
            using (ReportFile report = new ReportFile(_path))
            {
                IRMResult city = report.AnalysisInfo.TaggedRmResults.Single(t => t.TagName == @"FORM\SUBJECT\CITY.1").Results.Single();
                Assert.False(city.Acknowledged);
                Assert.Equal("Not applicable here", city.UserResponseText);
                Assert.Equal("item", city.ResponseItemData);
                Assert.Equal("now", city.ResponseCurrentData);
            }
        }

        [Fact]
        public void SecondListOnOneTagAddsItsRecords()
        {
            using (ReportFile report = Create())
            {
                RMResultWriter writer = new RMResultWriter(report, "RULES1", "rules1.rul");
                // Two lists on the same tag are expected to yield all three records under one tag
                // entry, first list first.
                writer.WriteRmResultList(new TagNameDescriptor(Tag), List(new RMResult { RuleId = 1, ResponseText = "first" }));
                writer.WriteRmResultList(new TagNameDescriptor(Tag), List(new RMResult { RuleId = 2, ResponseText = "second" }, new RMResult { RuleId = 3, ResponseText = "third" }));
                writer.FinalizeAnalysis(new Dictionary<RMRuleLevels, string>(), false);

                IRMResult[] results = report.AnalysisInfo.TaggedRmResults.Single().Results.ToArray();
                Assert.Equal(new[] { 1, 2, 3 }, results.Select(r => r.RuleId));
                Assert.Equal(new[] { "first", "second", "third" }, results.Select(r => r.ResponseText));
                // None of the three sets RuleLevel, and all three count as warnings.
                Assert.Equal(3, report.AnalysisInfo.WarningCount);
                Assert.True(report.AnalysisInfo.PassedNo);
            }
        }

        [Fact]
        public void ChecklistResultsReadBackThroughChecklistInfo()
        {
            using (ReportFile report = Create())
            {
                // CHECK1 names the checklist whose counts and results are stored under the
                // CHECKLIST\CHECK1 branch written below.
                report.DefaultConfigIniFile.LastChecklistFileDescription = "CHECK1";
                report.WriteTagData(@"\CHECKLIST\CHECK1\RM_PASS_COUNT", "4");
                report.WriteTagData(@"\CHECKLIST\CHECK1\RM_FAIL_COUNT", "1");
                using (MemoryStream data = new MemoryStream())
                using (BinaryWriter writer = new BinaryWriter(data))
                {
                    // Record layout as ChecklistInfo reads it: a 16-bit level, then four 32-bit
                    // values (the first becomes RuleId, the third Reserved1), then two 16-bit
                    // zeros, then the response text as ASCII with no length prefix or terminator,
                    // running to the end of the stream.
                    writer.Write((short)RMRuleLevels.ChecklistFail);
                    writer.Write(55);
                    writer.Write(0);
                    writer.Write(9);
                    writer.Write(0);
                    writer.Write((short)0);
                    writer.Write((short)0);
                    writer.Write(Encoding.ASCII.GetBytes("Photos missing"));
                    writer.Flush();
                    // Maps the data tag and checklist name to the stream that holds this tag's
                    // checklist results.
                    report.WriteAllBytes(report.NormalizeClResultTagName(Tag, "CHECK1"), data.ToArray());
                }
            }
            using (ReportFile report = new ReportFile(_path))
            {
                IChecklistInfo info = report.ChecklistInfo;
                Assert.Equal(4, info.PassCount);
                Assert.Equal(1, info.FailCount);
                ITaggedRMResult tagged = info.TaggedRmResults.Single();
                // The name comes back without the leading backslash and DATA segment, as with
                // analysis results.
                Assert.Equal(@"FORM\SUBJECT\CITY.1", tagged.TagName);
                IRMResult result = tagged.Results.Single();
                Assert.Equal(RMRuleLevels.ChecklistFail, result.RuleLevel);
                Assert.Equal(55, result.RuleId);
                Assert.Equal(9, result.Reserved1);
                Assert.Equal("Photos missing", result.ResponseText);
            }
        }

        [Fact]
        public void RulesResultsFactoryGivesTheRunAsModel()
        {
            WriteRun();
            // Reads straight from the path after WriteRun has closed the report, giving a summary
            // plus results grouped by tag.
            NORLETEC.Framework.Models.RulesResults results = RulesResultsFactory.Create(_path);
            Assert.Equal("RULES1", results.Summary.LastRuleFileDescription);
            Assert.Equal(1, results.Summary.ErrorCount);
            Assert.Equal(1, results.Summary.WarningCount);
            Assert.True(results.Summary.PassedYes);
            var city = results.ResultsByTag.Single(r => r.TagName == @"FORM\SUBJECT\CITY.1").Results.Single();
            Assert.Equal(1230045, city.RuleId);
            Assert.Equal("City is missing", city.ResponseText);
            Assert.Equal(2, results.ResultsByTag.Count);
        }
    }
}
