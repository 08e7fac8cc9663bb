namespace NORLETEC.Framework.ReportUtils
{
	/// <summary>
	/// Represents a mockable view of the docuemnt's review info
	/// </summary>
	internal class NorletecDocumentReviewMasterInfo : NORLETEC.Framework.ReportUtils.INorletecDocumentReviewMasterInfo
	{
		/// <summary>
		/// Creates an instane of this class
		/// </summary>
		/// <param name="reviewMasterInfo"></param>
		/// <param name="report"></param>
		/// <param name="formDefFactory"></param>
		public NorletecDocumentReviewMasterInfo(NORLETEC.Framework.FileSystem.IReviewMasterInfo reviewMasterInfo,
			NORLETEC.Framework.FileSystem.IReportFile report,
			NORLETEC.Framework.Forms.Sky.IFormDefinitionFactory formDefFactory)
		{
			// Arguments are stored without checks. A null review info only fails when a property
			// is first read, not here.
			_reviewMasterInfo = reviewMasterInfo;
			_report = report;
			_formDefFactory = formDefFactory;
		}
		

		/// <summary>
		/// Gets whether the document has review info
		/// </summary>
		public bool HasResults
		{
			// Only the rule file description decides this. A non-empty checklist description alone
			// still reports no results.
			get { return !string.IsNullOrEmpty(_reviewMasterInfo.LastRuleFileDescription); }
		}
		/// <summary>
		/// Gets whether the document has passed
		/// </summary>
		public bool PassedYes
		{
			// This is passed through as stored. It is not tied to HasResults, so check HasResults
			// before trusting it.
			get { return _reviewMasterInfo.PassedYes; }
		}
		/// <summary>
		/// Gets the last rule file description
		/// </summary>
		public string LastRuleFileDescription
		{
			get { return _reviewMasterInfo.LastRuleFileDescription; }
		}
		/// <summary>
		/// Gets the last check list desription
		/// </summary>
		public string LastChecklistDescription
		{
			get { return _reviewMasterInfo.LastChecklistFileDescription; }
		}
		/// <summary>
		/// Gets the review results
		/// </summary>
		public System.Linq.IOrderedEnumerable<NORLETEC.Framework.FileSystem.ITaggedRMResult> Results
		{
			// Every read calls OrderResultsByFormLocation again with the report and factory. Keep
			// the result in a local if it is needed more than once.
			get { return _reviewMasterInfo.OrderResultsByFormLocation(_report, _formDefFactory); }
		}
		/// <summary>
		/// Backing field for review master info
		/// </summary>
		private readonly NORLETEC.Framework.FileSystem.IReviewMasterInfo _reviewMasterInfo;
		/// <summary>
		/// Backing field for the report info
		/// </summary>
		private readonly NORLETEC.Framework.FileSystem.IReportFile _report;
		/// <summary>
		/// Backing field for the form definition factory
		/// </summary>
		private readonly NORLETEC.Framework.Forms.Sky.IFormDefinitionFactory _formDefFactory;
	}
}
