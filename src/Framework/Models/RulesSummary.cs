/*
 * Totals of a rules run: the last rule file and its description, counts per level and of
 * acknowledged responses, and two pass flags. Strings start null.
 */
namespace NORLETEC.Framework.Models
{
	internal class RulesSummary
	{
		public string LastRuleFile { get; set; }
		public string LastRuleFileDescription { get; set; }
		public int ErrorCount { get; set; }
		public int WarningCount { get; set; }
		public int InfoCount { get; set; }
		public int CustomCount { get; set; }
		public int ResponsesAcknowledgedCount { get; set; }
		public bool PassedYes { get; set; }
		public bool PassedNo { get; set; }
	}
}
