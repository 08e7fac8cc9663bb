/*
 * Builds a RulesResults model from a report's analysis data. The model holds a summary of counts
 * and last-run details, plus one RuleResultsByTag for each tagged result set, with that tag's rule
 * results in order. The filename overload opens the report itself and disposes it once the model
 * is built, so the model carries only values read while the file was open.
 */
using System.Diagnostics.CodeAnalysis;
using NORLETEC.Framework.Models;

namespace NORLETEC.Framework.FileSystem
{
    internal static class RulesResultsFactory
    {
        public static RulesResults Create(string reportFilename)
        {
            using (IReportFile reportFile = new ReportFile(reportFilename))
            {
                return Create(reportFile);
            }
        }

        public static RulesResults Create(IReportFile reportFile)
        {
            var ruleResults = new RulesResults();

            CreateSummary(reportFile, ruleResults);

            foreach (ITaggedRMResult taggedResult in reportFile.AnalysisInfo.TaggedRmResults)
            {
                var resultsByTag = new RuleResultsByTag
                {
                    TagName = taggedResult.TagName,
                };

                // Only the record fields are carried over; acknowledgement and response-INI values
                // on each result are not copied into RuleResult.
                foreach (IRMResult result in taggedResult.Results)
                {
                    resultsByTag.Results.Add(new RuleResult
                    {
                        RuleLevel = result.RuleLevel,
                        RuleId = result.RuleId,
                        RuleIdEx =result.RuleIdEx, 
                        ResponseText = result.ResponseText, 
                        ResponseType = result.ResponseType,
                        ResponseFlags = result.ResponseFlags,
                    });
                }

                ruleResults.ResultsByTag.Add(resultsByTag);
            }

            return ruleResults;
        }

        private static void CreateSummary(IReportFile reportFile, RulesResults results)
        {
            // The stored totals are copied as they are, without recounting the per-tag results, so
            // the summary shows whatever the analysis info holds.
            results.Summary.LastRuleFile = reportFile.AnalysisInfo.LastRuleFile;
            results.Summary.LastRuleFileDescription = reportFile.AnalysisInfo.LastRuleFileDescription;
            results.Summary.ErrorCount = reportFile.AnalysisInfo.ErrorCount;
            results.Summary.WarningCount = reportFile.AnalysisInfo.WarningCount;
            results.Summary.InfoCount = reportFile.AnalysisInfo.InfoCount;
            results.Summary.CustomCount = reportFile.AnalysisInfo.CustomCount;
            results.Summary.ResponsesAcknowledgedCount = reportFile.AnalysisInfo.ResponsesAcknowledgedCount;
            results.Summary.PassedYes = reportFile.AnalysisInfo.PassedYes;
            results.Summary.PassedNo = reportFile.AnalysisInfo.PassedNo;
        }
    }
    
}
