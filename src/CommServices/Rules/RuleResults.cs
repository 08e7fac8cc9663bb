/*
 * Holds a read-only snapshot of one rule run: the constructor copies the rule name and the
 * description, counts and pass flags that the analysis info holds at that moment, and private
 * setters keep them fixed.
 */
namespace NORLETEC.CommServices.Rules {
	internal class RuleResults {
		/// <summary>
		/// A null analysisInfo throws NullReferenceException at the first property read.
		/// </summary>
		public RuleResults(string ruleName, NORLETEC.Framework.FileSystem.IAnalysisInfo analysisInfo) {
			this.RuleName = ruleName;
			this.Description = analysisInfo.LastRuleFileDescription;
			this.ErrorCount = analysisInfo.ErrorCount;
			this.WarningCount = analysisInfo.WarningCount;
			this.InfoCount = analysisInfo.InfoCount;
			this.CustomCount = analysisInfo.CustomCount;
			this.ResponseAckCount = analysisInfo.ResponsesAcknowledgedCount;
			this.PassedYes = analysisInfo.PassedYes;
			this.PassedNo = analysisInfo.PassedNo;
		}

		public string RuleName { get; private set; }
		public string Description { get; private set; }
		public int ErrorCount { get; private set; }
		public int WarningCount { get; private set; }
		public int InfoCount { get; private set; }
		public int CustomCount { get; private set; }
		public int ResponseAckCount { get; private set; }
		public bool PassedYes { get; private set; }
		public bool PassedNo { get; private set; }

	}
}
