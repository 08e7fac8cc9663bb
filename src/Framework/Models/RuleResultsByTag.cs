/*
 * Groups rule results under one tag name. The constructor gives an empty name and an empty result
 * list.
 */
using System.Collections.Generic;

namespace NORLETEC.Framework.Models {
	internal class RuleResultsByTag {
		public RuleResultsByTag() {
			TagName = string.Empty;
			Results = new List<RuleResult>();
		}

		public string TagName { get; set; }

		public List<RuleResult> Results { get; set; }
	}
}
