/*
 * Reads checklist results for the report held by Parent, using the \CHECKLIST\{checklist} area of
 * the tag store. It shares the lazy result loading of ReviewMasterInfo, and
 * RMResultReader.BuildClResultList builds each tag's list. The base constructor runs ReadStatInfo
 * once, which reads the pass, fail, not-applicable, visual-review and total counts. Checklists
 * have no alternate-text INI, so both alternate-text members throw NotSupportedException.
 */
namespace NORLETEC.Framework.FileSystem
{
	internal class ChecklistInfo : ReviewMasterInfo, IChecklistInfo
	{
		public int PassCount { get; private set; }

		public int FailCount { get; private set; }

		public int NotApplicableCount { get; private set; }

		public int VisualReviewCount { get; private set; }

		/// <summary>
		/// Example: with checklist description "C" this gives \CHECKLIST\C\RM_PASS_COUNT.
		/// </summary>
		private string PassCountTagName
		{
			get
			{
				return string.Format(AnalysisResultInfoTempl, Parent.DefaultConfigIniFile.LastChecklistFileDescription, "RM_PASS_COUNT");
			}
		}
		private string FailCountTagName
		{
			get
			{
				return string.Format(AnalysisResultInfoTempl, Parent.DefaultConfigIniFile.LastChecklistFileDescription, "RM_FAIL_COUNT");
			}
		}
		private string NotApplicableCountTagName
		{
			get
			{
				return string.Format(AnalysisResultInfoTempl, Parent.DefaultConfigIniFile.LastChecklistFileDescription, "RM_NOT_APPLICABLE_COUNT");
			}
		}
		private string VisualReviewCountTagName
		{
			get
			{
				return string.Format(AnalysisResultInfoTempl, Parent.DefaultConfigIniFile.LastChecklistFileDescription, "RM_VISUAL_REVIEW_COUNT");
			}
		}

		protected override BuildRmResultListProc BuildResultList { get { return RMResultReader.BuildClResultList; } }

		protected override string AnalysisResultInfoTempl { get { return @"\CHECKLIST\{0}\{1}"; } }

		/// <summary>
		/// Per-tag results sit under \CHECKLIST\{checklist}\ANALYSIS, not under ERRORS2 as in
		/// AnalysisInfo.
		/// </summary>
		protected override string AnalysisResultTagTempl { get { return @"\CHECKLIST\{0}\ANALYSIS\{1}"; } }

		/// <summary>
		/// Throws on any read, so code must not use alternate text for checklist data.
		/// </summary>
		protected override string AnalysisAlternateTextPathTempl { get { throw new System.NotSupportedException(); } }

		protected override string AnalysisDataFolder { get { return string.Format(@"\CHECKLIST\{0}\DATA", LastChecklistFileDescription); } }

		public override string AnalysisErrorsPath
		{
			get { return string.Format(@"\CHECKLIST\{0}\ANALYSIS", Parent.DefaultConfigIniFile.LastChecklistFileDescription); }
		}

		public override string AlternateTextIniPath { get { throw new System.NotSupportedException(); } }

		public ChecklistInfo(IReportFile parent)
			: base(parent)
		{ }

		protected override void ReadStatInfo()
		{
			base.ReadStatInfo();

			// int.TryParse sets the out value to 0 on failure, so the -1 is never kept; a missing
			// tag reads as 0.
			int passCount = -1;
			int.TryParse(Parent.ReadTagData(PassCountTagName), out passCount);
			PassCount = passCount;

			int failCount = -1;
			int.TryParse(Parent.ReadTagData(FailCountTagName), out failCount);
			FailCount = failCount;

			int naCount = -1;
			int.TryParse(Parent.ReadTagData(NotApplicableCountTagName), out naCount);
			NotApplicableCount = naCount;

			int rvCount = -1;
			int.TryParse(Parent.ReadTagData(VisualReviewCountTagName), out rvCount);
			VisualReviewCount = rvCount;

            //if empty checklist, then the tagged rm results will not be generated so
            //this total count element should be used as the total
			int totalRuleCount = -1;
            int.TryParse(Parent.ReadTagData(string.Format(@"\CHECKLIST\{0}\RM_TOTAL_RULE_COUNT", LastChecklistFileDescription)), out totalRuleCount);
            TotalRuleCount = totalRuleCount;
		}
	}
}
