/*
 * Extends review info with counts for each result level, header text overrides keyed by rule
 * level, two storage paths, and builders and writers for responses and acknowledgements addressed
 * by tag name and rule id.
 */
using System.Collections.Generic;

namespace NORLETEC.Framework.FileSystem {
	public interface IAnalysisInfo : IReviewMasterInfo {
		int ErrorCount { get; }
		int WarningCount { get; }
		int InfoCount { get; }
		int CustomCount { get; }
		int ResponsesAcknowledgedCount { get; }
		int HiddenCount { get; }
		IDictionary<RMRuleLevels, string> RuleLevelHeaderOverrides { get; }

		string AnalysisErrorsPath { get; }
		string AlternateTextIniPath { get; }

		string BuildResponsePath(string tagName, int ruleId);
		/// <summary>
		/// This overload also takes a rule set name.
		/// </summary>
		string BuildResponsePath(string ruleSetName, string tagName, int ruleId);
		string BuildUserResponsePath(string tagName, int ruleId);

		void WriteAcknowledgement(string tagName, int ruleId, bool acknowledged);
		/// <summary>
		/// This overload also records the user's response text and the item and current data.
		/// </summary>
		void WriteAcknowledgement(string tagName, int ruleId, bool acknowledged, string userResponseText, string itemData, string currentData);
	}
}
