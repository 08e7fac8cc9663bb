/*
 * Reads and updates rule-analysis results for the report held by Parent, using the \ANALYSIS\{rule
 * set} area of its tag store. The base class constructor calls ReadStatInfo, and the override here
 * reads the five per-level counts, the total rule count and the per-level heading overrides once,
 * when the object is built. The per-rule results are loaded lazily by the base class.
 * WriteAcknowledgement loads them, then writes a response INI under \RESPONSE\ANALYSIS and updates
 * the cached result in the same call. HiddenCount is not stored; it is counted from the cached
 * results on every read.
 */
using System.Collections.Generic;
using System.Linq;

namespace NORLETEC.Framework.FileSystem
{
	internal class AnalysisInfo : ReviewMasterInfo, IAnalysisInfo
	{
		public int ErrorCount { get; private set; }

		public int WarningCount { get; private set; }

		public int InfoCount { get; private set; }

		public int CustomCount { get; private set; }

		/// <summary>
		/// Recounted from TaggedRmResults on each read, so the first read also loads the per-rule
		/// results.
		/// </summary>
		public int HiddenCount
		{
			get
			{
				return GetHiddenCount();
			}
		}

		public int ResponsesAcknowledgedCount { get; private set; }

		/// <summary>
		/// Keys are Warning, Error, Information and Custom; a level with no heading in the
		/// alternate-text INI maps to an empty string.
		/// </summary>
		public IDictionary<RMRuleLevels, string> RuleLevelHeaderOverrides { get; internal set; }

		/// <summary>
		/// Example: with rule set description "R" this gives \ANALYSIS\R\RM_ERROR_COUNT; the other
		/// count tag names follow the same pattern.
		/// </summary>
		private string AnalysisErrorCountTagName
		{
			get
			{
				return string.Format(AnalysisResultInfoTempl, Parent.DefaultConfigIniFile.LastRuleFileDescription, "RM_ERROR_COUNT");
			}
		}
		private string AnalysisWarningCountTagName
		{
			get
			{
				return string.Format(AnalysisResultInfoTempl, Parent.DefaultConfigIniFile.LastRuleFileDescription, "RM_WARNING_COUNT");
			}
		}
		private string AnalysisInfoCountTagName
		{
			get
			{
				return string.Format(AnalysisResultInfoTempl, Parent.DefaultConfigIniFile.LastRuleFileDescription, "RM_INFORMATION_COUNT");
			}
		}
		private string AnalysisCustomCountTagName
		{
			get
			{
				return string.Format(AnalysisResultInfoTempl, Parent.DefaultConfigIniFile.LastRuleFileDescription, "RM_CUSTOM_MESSAGE_COUNT");
			}
		}

		private string AnalysisResponsesAckCountTagName
		{
			get
			{
				return string.Format(AnalysisResultInfoTempl, Parent.DefaultConfigIniFile.LastRuleFileDescription, "RM_RESPONSE_ACK_MESSAGE_COUNT");
			}
		}

		/// <summary>
		/// RMResultReader.BuildRmResultList is used by the base class to turn one tag under ERRORS2
		/// into its list of results.
		/// </summary>
		protected override BuildRmResultListProc BuildResultList { get { return RMResultReader.BuildRmResultList; } }

		protected override string AnalysisResultInfoTempl { get { return @"\ANALYSIS\{0}\{1}"; } }

		protected override string AnalysisResultTagTempl { get { return @"\ANALYSIS\{0}\ERRORS2\{1}"; } }

		protected override string AnalysisAlternateTextPathTempl { get { return @"\ANALYSIS\{0}\RM_ALTERNATE_TEXT"; } }

		/// <summary>
		/// Uses this object's LastRuleFileDescription, which base.ReadStatInfo copies from
		/// Parent.DefaultConfigIniFile.
		/// </summary>
		protected override string AnalysisDataFolder { get { return string.Format(@"\ANALYSIS\{0}\DATA", LastRuleFileDescription); } }

		private string AnalysisAlternateTextPath { get { return string.Format(AnalysisAlternateTextPathTempl, Parent.DefaultConfigIniFile.LastRuleFileDescription); } }

		public override string AnalysisErrorsPath
		{
			get { return string.Format(@"\ANALYSIS\{0}\ERRORS2", Parent.DefaultConfigIniFile.LastRuleFileDescription); }
		}

		public override string AlternateTextIniPath { get { return string.Format(@"\ANALYSIS\{0}\RM_ALTERNATE_TEXT", Parent.DefaultConfigIniFile.LastRuleFileDescription); } }

		public AnalysisInfo(IReportFile parent)
			: base(parent)
		{
		}

		protected override void ReadStatInfo()
		{
			base.ReadStatInfo();

			// int.TryParse sets the out value to 0 when parsing fails, so a missing or non-numeric
			// tag gives 0, not -1; the same holds for each count below.
			int errors = -1;
			int.TryParse(Parent.ReadTagData(AnalysisErrorCountTagName), out errors);
			ErrorCount = errors;

			int warnings = -1;
			int.TryParse(Parent.ReadTagData(AnalysisWarningCountTagName), out warnings);
			WarningCount = warnings;

			int info = -1;
			int.TryParse(Parent.ReadTagData(AnalysisInfoCountTagName), out info);
			InfoCount = info;

			int custom = -1;
			int.TryParse(Parent.ReadTagData(AnalysisCustomCountTagName), out custom);
			CustomCount = custom;

			int acked = -1;
			int.TryParse(Parent.ReadTagData(AnalysisResponsesAckCountTagName), out acked);
			ResponsesAcknowledgedCount = acked;

			int totalRuleCount = -1;
			// The path uses this object's LastRuleFileDescription, which is set only by
			// base.ReadStatInfo above, so the base call must come first.
			int.TryParse(Parent.ReadTagData(string.Format(@"\ANALYSIS\{0}\RM_TOTAL_RULE_COUNT", LastRuleFileDescription)), out totalRuleCount);
			TotalRuleCount = totalRuleCount;


			//	Get any overriding header titles for rule levels
			IIniFile alternateTextIni = new IniFile(Parent, AnalysisAlternateTextPath);
			RuleLevelHeaderOverrides = new Dictionary<RMRuleLevels, string>();
			// The HEADING keys are numbered 0 to 3 and map to Warning, Error, Information and
			// Custom in that order, not in the enum's order.
			RuleLevelHeaderOverrides[RMRuleLevels.Warning] = alternateTextIni.GetValue("HEADING", 0.ToString(), string.Empty);
			RuleLevelHeaderOverrides[RMRuleLevels.Error] = alternateTextIni.GetValue("HEADING", 1.ToString(), string.Empty);
			RuleLevelHeaderOverrides[RMRuleLevels.Information] = alternateTextIni.GetValue("HEADING", 2.ToString(), string.Empty);
			RuleLevelHeaderOverrides[RMRuleLevels.Custom] = alternateTextIni.GetValue("HEADING", 3.ToString(), string.Empty);
		}

		public string BuildResponsePath(string tagName, int ruleId)
		{
			return BuildResponsePath(Parent.DefaultConfigIniFile.LastRuleFileDescription, tagName, ruleId);
		}

		/// <summary>
		/// Example: ("R", "TAG", 10042) gives \RESPONSE\ANALYSIS\R\ERRORS2\TAG\10042.
		/// </summary>
		public string BuildResponsePath(string ruleSetName, string tagName, int ruleId)
		{
			return string.Format(@"\RESPONSE\ANALYSIS\{0}\ERRORS2\{1}\{2}", ruleSetName, tagName, ruleId);
		}

		public string BuildUserResponsePath(string tagName, int ruleId)
		{
			// Holds the free-text response in a file named after the rule, for example
			// 10042_RESPONSE_TEXT.1, next to the INI path built by BuildResponsePath.
			return string.Format(@"\RESPONSE\ANALYSIS\{0}\ERRORS2\{1}\{2}_RESPONSE_TEXT.1", Parent.DefaultConfigIniFile.LastRuleFileDescription, tagName, ruleId);
		}

		public void WriteAcknowledgement(string tagName, int ruleId, bool acknowledged)
		{
			// With all three strings null, only ItemChecked is written.
			WriteAcknowledgement(tagName, ruleId, acknowledged, null, null, null);
		}

		public void WriteAcknowledgement(string tagName, int ruleId, bool acknowledged, string userResponseText, string itemData, string currentData)
		{
			// Loads the cached results first so the in-memory result can be updated after the INI
			// is saved.
			BuildTaggedRmResults();
			try
			{
				string path = BuildResponsePath(tagName, ruleId);
				IIniFile rmResponse = new IniFile(Parent, path);
				rmResponse.WriteValue(@"Response", "ItemChecked", acknowledged ? "1" : "0");
				// An empty or null string leaves any existing ItemData entry unchanged;
				// CurrentData below is handled the same way.
				if (!string.IsNullOrEmpty(itemData))
				{
					rmResponse.WriteValue(@"Response", "ItemData", itemData);
				}
				if (!string.IsNullOrEmpty(currentData))
				{
					rmResponse.WriteValue(@"Response", "CurrentData", currentData);
				}
				rmResponse.Save();

				// Tag names are matched without regard to case; the rule is matched by exact
				// RuleId.
				ITaggedRMResult taggedResult = _taggedRmResults.FirstOrDefault(r => 0 == string.Compare(r.TagName, tagName, System.StringComparison.OrdinalIgnoreCase));
				IRMResult result = taggedResult.Results.FirstOrDefault((IRMResult r) => r.RuleId == ruleId);
				result.Acknowledged = acknowledged;

				// Only null skips this step, so an empty string is still written.
				if (userResponseText != null)
				{
					NORLETEC.Framework.Tags.TagNameDescriptor tagDesc = new NORLETEC.Framework.Tags.TagNameDescriptor(tagName);
					string tagDataPath = Parent.AnalysisInfo.BuildUserResponsePath(tagDesc.TagDataPath, result.RuleId);
					Parent.WriteTagData(tagDataPath, userResponseText);
				}

			}
			catch (System.Exception ex)
			{
				// Any exception raised in the block, including a failed lookup, is rethrown with
				// the original as its inner exception.
				throw new System.Exception("Error writing acknowledgement.", ex);
			}
		}

		protected int GetHiddenCount()
		{
			return TaggedRmResults.SelectMany(taggedRmResult => taggedRmResult.Results).Count(rmResult => rmResult.RuleLevel == RMRuleLevels.HiddenAlerts);
		}
	}
}
