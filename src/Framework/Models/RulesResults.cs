/*
 * Bundles a rules summary with the per-tag result groups. The constructor creates both, so neither
 * starts null.
 */
using System.Collections.Generic;

namespace NORLETEC.Framework.Models {
	internal class RulesResults {
		public RulesResults() {
			Summary = new RulesSummary();
			ResultsByTag = new List<RuleResultsByTag>();
		}

		public RulesSummary Summary { get; set; }

		public List<RuleResultsByTag> ResultsByTag { get; set; }
	}
}
