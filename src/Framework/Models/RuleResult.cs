/*
 * Carries one rule outcome: its level, two integer ids, and response flags, type and text.
 * ResponseText has no default and starts null.
 */
namespace NORLETEC.Framework.Models
{
	internal class RuleResult
	{
		public RMRuleLevels RuleLevel { get; set; }
		public int RuleId { get; set; }
		public int RuleIdEx { get; set; }

		public short ResponseFlags { get; set; }

		public short ResponseType { get; set; }

		public string ResponseText { get; set; }
	}
}
