/*
 * Base class for the analysis and checklist views of a report's review results, which are stored
 * as tags in Parent. The constructor stores Parent and calls the virtual ReadStatInfo, so subclass
 * overrides run during base construction. Per-tag results are built only when first needed. The
 * build lists the tag files under AnalysisErrorsPath and turns each one into a TaggedRMResult
 * through the subclass's BuildResultList. It also fills DLR details taken from the files in
 * AnalysisDataFolder. The list is then cached for the life of the object.
 */
using System.Collections.Generic;
using System.Linq;
using NORLETEC.Framework.FileSystem;
using NORLETEC.Framework.Forms.Sky;
using NORLETEC.Framework.ReportUtils;
using NORLETEC.Framework.Tags;

namespace NORLETEC.Framework.FileSystem
{
	internal abstract class ReviewMasterInfo : IReviewMasterInfo
	{
		/// <summary>
		/// Builds the result list for one tag; each subclass supplies its own reader.
		/// </summary>
		protected delegate IRMResultList BuildRmResultListProc(IReportFile rapidFile, ITagNameDescriptor tagNameDescriptor);

		protected abstract BuildRmResultListProc BuildResultList { get; }

		public IReportFile Parent { get; private set; }

		public string LastRuleFile { get; internal set; }

		public string LastRuleFileDescription { get; internal set; }

		public string LastChecklistFile { get; internal set; }

		public string LastChecklistFileDescription { get; internal set; }

		public bool PassedYes { get; internal set; }

		public bool PassedNo { get; internal set; }

		public int TotalRuleCount { get; internal set; }

		/// <summary>
		/// Null until BuildTaggedRmResults first runs; after that it is the shared cache that every
		/// reader and WriteAcknowledgement work on.
		/// </summary>
		protected IList<ITaggedRMResult> _taggedRmResults;

		protected IList<DlrInfo> _dlrInfos = new List<DlrInfo>();

		private string AnalysisPassedYesTagName
		{
			get
			{
				return string.Format(AnalysisResultInfoTempl, Parent.DefaultConfigIniFile.LastRuleFileDescription, "RM_PASSED_YES_X");
			}
		}

		private string AnalysisPassedNoTagName
		{
			get
			{
				return string.Format(AnalysisResultInfoTempl, Parent.DefaultConfigIniFile.LastRuleFileDescription, "RM_PASSED_NO_X");
			}
		}

		protected abstract string AnalysisResultInfoTempl { get; }

		protected abstract string AnalysisResultTagTempl { get; }

		protected abstract string AnalysisAlternateTextPathTempl { get; }

		protected abstract string AnalysisDataFolder { get; }

		public abstract string AnalysisErrorsPath { get; }

		public abstract string AlternateTextIniPath { get; }

		/// <summary>
		/// Parent is assigned before ReadStatInfo because the overrides read tag data through it.
		/// </summary>
		protected ReviewMasterInfo(IReportFile parent)
		{
			LastRuleFileDescription = string.Empty;
			LastRuleFile = string.Empty;
			LastChecklistFile = string.Empty;
			LastChecklistFileDescription = string.Empty;
			Parent = parent;
			ReadStatInfo();
		}

		public IEnumerable<ITaggedRMResult> TaggedRmResults
		{
			get
			{
				BuildTaggedRmResults();
				return _taggedRmResults;
			}
		}

		/// <summary>
		/// Sets LocationId on the cached results themselves, then returns a lazy ordering; OrderBy
		/// is stable, so results with equal LocationId keep their listed order.
		/// </summary>
		public IOrderedEnumerable<ITaggedRMResult> OrderResultsByFormLocation(IReportFile report, IFormDefinitionFactory formDefFactory)
		{
			INorletecDocument doc = new NorletecDocumentFactory(formDefFactory).Create(report);

			foreach (ITaggedRMResult result in TaggedRmResults)
			{
				result.LocationId = doc.GetFieldLocationId(result.TagName);
			}
			return TaggedRmResults.OrderBy(r => r.LocationId);
		}

		protected virtual void ReadStatInfo()
		{
			LastRuleFile = Parent.DefaultConfigIniFile.LastRuleFile;
			LastRuleFileDescription = Parent.DefaultConfigIniFile.LastRuleFileDescription;
			LastChecklistFile = Parent.DefaultConfigIniFile.LastChecklistRuleFile;
			LastChecklistFileDescription = Parent.DefaultConfigIniFile.LastChecklistFileDescription;
			// Any non-empty tag value counts as true, whatever the text is.
			PassedYes = Parent.ReadTagData(AnalysisPassedYesTagName).Length > 0;
			PassedNo = Parent.ReadTagData(AnalysisPassedNoTagName).Length > 0;
		}

		protected void BuildTaggedRmResults()
		{
			// Builds at most once per object; later changes in the tag store are not picked up.
			if (_taggedRmResults != null)
			{
				return;
			}
			ReadDlrInfos();

			_taggedRmResults = new List<ITaggedRMResult>();

			string path = Parent.CWD;
			// If the errors folder cannot be entered, the cache stays an empty list and is not
			// rebuilt on later calls.
			if (!Parent.ChDir(AnalysisErrorsPath)) return;

			// Names are gathered first and the prior directory is restored before any result is
			// built, so BuildResultList runs from the caller's directory.
			List<string> tags = new List<string>();
			for (string tagName = Parent.FindFirst("*", FindFirstFlags.File | FindFirstFlags.IncludeSubFolders);
				 !string.IsNullOrEmpty(tagName);
				 tagName = Parent.FindNext())
			{
				tags.Add(tagName);
			}
			Parent.ChDir(path);

			foreach (string tagName in tags)
			{
				// Skips entries that are empty or a single space.
				if (string.IsNullOrEmpty(tagName) || (1 == tagName.Length && ' ' == tagName[0])) continue;

				ITagNameDescriptor tagNameDescriptor = new TagNameDescriptor(tagName);
				TaggedRMResult taggedResult = new TaggedRMResult(BuildResultList(Parent, tagNameDescriptor)) { TagName = tagName };

				foreach (IRMResult result in taggedResult.Results)
				{
					// Only IDs of five or more digits carry a DLR reference; smaller and negative
					// IDs are skipped.
					if (result.RuleId <= 9999)
					{
						continue;
					}
					string ruleIdHighStr = result.RuleId.ToString();
					// Drops the last four digits; for example RuleId 1230042 gives "123", which
					// must match RuleIdHigh, and RuleIdEx must match RefId as text.
					ruleIdHighStr = ruleIdHighStr.Substring(0, ruleIdHighStr.Length - 4);
					DlrInfo dlrInfo = _dlrInfos.FirstOrDefault(i => i.RuleIdHigh == ruleIdHighStr &&
																	i.RefId == result.RuleIdEx.ToString());
					if (dlrInfo != null) {
						result.DlrName = dlrInfo.DlrName;
						result.DlrDate = dlrInfo.DlrDate;
						result.PlaylistDate = dlrInfo.PlaylistDate;
					}
				}
				_taggedRmResults.Add(taggedResult);
			}
		}

		private void ReadDlrInfos() {
			// Replaced on each call, so entries from an earlier read are discarded.
			_dlrInfos = new List<DlrInfo>();
			string path = Parent.CWD;
			if (!Parent.ChDir(AnalysisDataFolder)) return;
			// Unlike the errors scan, this does not include subfolders; each file's tag data is
			// parsed into one DlrInfo.
			for (string tagName = Parent.FindFirst("*", FindFirstFlags.File);
				 !string.IsNullOrEmpty(tagName);
				 tagName = Parent.FindNext())
			{
				DlrInfo dlrInfo = new DlrInfo(Parent.ReadTagData(System.IO.Path.Combine(AnalysisDataFolder, tagName)));
				_dlrInfos.Add(dlrInfo);
			}
			// Returns to the folder that was current before.
			Parent.ChDir(path);
		}
	}
}
