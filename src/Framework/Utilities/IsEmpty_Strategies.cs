namespace NORLETEC.Framework.Utilities
{
    /// <summary>
		/// Checks for sales comparables
    /// </summary>
		internal class SalesComparablesNotEmptyStrategy : ComparablesNotEmptyStrategy
		{
			/// <summary>
			/// Gets a regular expression suitable for pulling a comp number out of a tag path
			/// </summary>
			protected override System.Text.RegularExpressions.Regex AddressRegex
			{
				get { return _addressRegex; }
			}

			/// <summary>
			/// Built once and shared by all instances. The compnum group captures the comp number,
			/// so "R\COMP_SALES_12\GS_ADDRESS.1" yields "12". Matching ignores case.
			/// </summary>
			private static readonly System.Text.RegularExpressions.Regex _addressRegex =
				new System.Text.RegularExpressions.Regex(@"\\COMP_SALES_(?<compnum>\d+)\\GS_ADDRESS.\d+", System.Text.RegularExpressions.RegexOptions.IgnoreCase);

			/// <summary>
			/// Gets a string template that hold the tag path to a comp's address
			/// </summary>
			protected override string AddressTagTempl
			{   //{0} = form's ReportId
				// {1} is the comp number and the instance is fixed at 1. With {0}="R" and {1}=3
				// this gives "R\COMP_SALES_3\GS_ADDRESS.1".
				get { return @"{0}\COMP_SALES_{1}\GS_ADDRESS.1"; }
			}
			/// <summary>
			/// Gets a string template that hold the tag path to this comps comments
			/// </summary>
			protected override string CommentTagTempl
			{// {0} = form's ReportId
				// {1} fills the instance suffix of a single SUBJECT field rather than a COMP_ path
				// segment. With {1}=2 this gives "R\SUBJECT\GS_COMMENTS.2".
				get { return @"{0}\SUBJECT\GS_COMMENTS.{1}"; }
			}
		}

    /// <summary>
    /// Checks for rental forms
    /// </summary>
		internal class RentalComparablesNotEmptyStrategy : ComparablesNotEmptyStrategy
		{
			/// <summary>
			/// Gets a regular expression suitable for pulling a comp number out of a tag path
			/// </summary>
			protected override System.Text.RegularExpressions.Regex AddressRegex
			{
				get { return _addressRegex; }
			}
			/// <summary>
			/// Same shape as the sales pattern, using the COMP_RENT_ and GR_ADDRESS names.
			/// </summary>
			private static readonly System.Text.RegularExpressions.Regex _addressRegex =
				new System.Text.RegularExpressions.Regex(@"\\COMP_RENT_(?<compnum>\d+)\\GR_ADDRESS.\d+", System.Text.RegularExpressions.RegexOptions.IgnoreCase);

			/// <summary>
			/// Gets a string template that hold the tag path to a comp's address
			/// </summary>
			protected override string AddressTagTempl
			{   //{0} = form's ReportId
				get { return @"{0}\COMP_RENT_{1}\GR_ADDRESS.1"; }
			}
			/// <summary>
			/// Gets a string template that hold the tag path to this comps comments
			/// </summary>
			protected override string CommentTagTempl
			{// {0} = form's ReportId
				// The rental comments are instances of GR_COMMENTS under SUBJECT, indexed by {1}.
				get { return @"{0}\SUBJECT\GR_COMMENTS.{1}"; }
			}
		}
		/// <summary>
		/// Checks for listings
		/// </summary>
		internal class ListingComparablesNotEmptyStrategy : ComparablesNotEmptyStrategy
		{
			/// <summary>
			/// Gets a regular expression suitable for pulling a comp number out of a tag path
			/// </summary>
			protected override System.Text.RegularExpressions.Regex AddressRegex
			{
				get { return _addressRegex; }
			}
			/// <summary>
			/// Same shape as the sales pattern, using the COMP_LIST_ and GL_ADDRESS names.
			/// </summary>
			private static readonly System.Text.RegularExpressions.Regex _addressRegex =
				new System.Text.RegularExpressions.Regex(@"\\COMP_LIST_(?<compnum>\d+)\\GL_ADDRESS.\d+", System.Text.RegularExpressions.RegexOptions.IgnoreCase);

			/// <summary>
			/// Gets a string template that hold the tag path to a comp's address
			/// </summary>
			protected override string AddressTagTempl
			{   //{0} = form's ReportId
				get { return @"{0}\COMP_LIST_{1}\GL_ADDRESS.1"; }
			}
			/// <summary>
			/// Gets a string template that hold the tag path to this comps comments
			/// </summary>
			protected override string CommentTagTempl
			{// {0} = form's ReportId
				get { return @"{0}\SUBJECT\GL_COMMENTS.{1}"; }
			}
		}
		/// <summary>
		/// Checks for land forms
		/// </summary>
		internal class LandComparablesNotEmptyStrategy : ComparablesNotEmptyStrategy
		{
			/// <summary>
			/// Gets a regular expression suitable for pulling a comp number out of a tag path
			/// </summary>
			protected override System.Text.RegularExpressions.Regex AddressRegex
			{
				get { return _addressRegex; }
			}
			/// <summary>
			/// Same shape as the sales pattern, using the COMP_LAND_ and GV_ADDRESS names.
			/// </summary>
			private static readonly System.Text.RegularExpressions.Regex _addressRegex =
				new System.Text.RegularExpressions.Regex(@"\\COMP_LAND_(?<compnum>\d+)\\GV_ADDRESS.\d+", System.Text.RegularExpressions.RegexOptions.IgnoreCase);

			/// <summary>
			/// Gets a string template that hold the tag path to a comp's address
			/// </summary>
			protected override string AddressTagTempl
			{   //{0} = form's ReportId
				get { return @"{0}\COMP_LAND_{1}\GV_ADDRESS.1"; }
			}
			/// <summary>
			/// Gets a string template that hold the tag path to this comps comments
			/// </summary>
			protected override string CommentTagTempl
			{// {0} = form's ReportId
				get { return @"{0}\SUBJECT\GV_COMMENTS.{1}"; }
			}
		}

    /// <summary>
    /// Checks supplemental pages for data
    /// </summary>
		internal abstract class SupplementalPageNotEmptyStrategy : PageNotEmptyStrategy
		{
		  /// <summary>
		  /// Gets an identifier that distinguishes the type of page being used
		  /// </summary>
		  protected abstract string FormId { get; }
		  /// <summary>
		  /// Gets required tags that must have information in them
		  /// </summary>
		  protected abstract System.Collections.Generic.List<string> RequiredTags { get; }

		  /// <summary>
		  /// Does this handle the passed in context
		  /// </summary>
		  /// <param name="ctx"></param>
		  /// <returns></returns>
		  public override bool CanHandle(PageNotEmptyStrategy.Context ctx)
		  {//does our form id match
		    // Form ids are compared ordinally and case-insensitively, so "lot" on the page
		    // definition still selects the LOT strategy.
		    return 0 == string.Compare(ctx.PageDef.Parent.Info.FormId, FormId, System.StringComparison.OrdinalIgnoreCase);
		  }
		  /// <summary>
		  /// Determines if a page is empty
		  /// </summary>
		  /// <param name="ctx"></param>
		  /// <returns></returns>
		  public override bool IsNotEmpty(PageNotEmptyStrategy.Context ctx)
		  {
		    // Any one listed tag holding data makes the page count as non-empty, and the loop
		    // stops at the first hit. An empty list always yields false.
		    foreach (string tag in RequiredTags)
		    {
		      if (TagHasData(ctx.Document, tag))
		      {
		        return true;
		      }
		    }
		    return false;
		  }
		}
		/// <summary>
		/// Checks the letter-of-transmital form for data
		/// </summary>
		internal class LoTPageNotEmptyStrategy : SupplementalPageNotEmptyStrategy
		{
			/// <summary>
			/// Gets the form identifier for the LoT
			/// </summary>
			protected override string FormId
			{
				// This is matched against the page's parent form id. The tag paths below start
				// with their own LOT segment and carry no report id.
				get { return "LOT"; }
			}
			/// <summary>
			/// Gets the tags required to have data
			/// </summary>
			protected override System.Collections.Generic.List<string> RequiredTags
			{
				get
				{
					// A new list is built on every read, so a caller that changes it does not
					// affect later checks.
					System.Collections.Generic.List<string> required = new System.Collections.Generic.List<string>();
					required.Add("LOT\\LOT_FIRM_NAME.1");
					required.Add("LOT\\LOT_CLIENT_CONTACT.1");
					required.Add("LOT\\LOT_DATE.1");
					required.Add("LOT\\LOT_ATTENTION.1");
					required.Add("LOT\\LOT_CLOSING.1");

					return required;
				}
			}
		}
		/// <summary>
		/// Checks the invoice for data
		/// </summary>
		internal class InvoicePageNotEmptyStrategy : SupplementalPageNotEmptyStrategy
		{
			/// <summary>
			/// Gets a string formId for the invoice
			/// </summary>
			protected override string FormId
			{
				// The form id is INV2 but the tag paths start with INVOICE, so the two strings are
				// independent and need not match.
				get { return "INV2"; }
			}

			/// <summary>
			/// Gets the tags required to have data
			/// </summary>
			protected override System.Collections.Generic.List<string> RequiredTags
			{
				get
				{
					System.Collections.Generic.List<string> required = new System.Collections.Generic.List<string>();
					required.Add("INVOICE\\INV_DATE.1");
					required.Add("INVOICE\\INV_NUMBER.1");
					required.Add("INVOICE\\INV_TOTAL.1");
					required.Add("INVOICE\\INV_AMOUNT_DUE.1");
					return required;
				}
			}
		}
		/// <summary>
		/// Checks the 1004MC form for data
		/// </summary>
		internal class _1004MCPageNotEmptyStrategy : SupplementalPageNotEmptyStrategy
		{ 
			/// <summary>
			/// Gets a string formId for the 1004MC
			/// </summary>
			protected override string FormId
			{
				// Unlike the LOT and invoice tags, these tag paths repeat the form id as their
				// first segment.
				get { return "1004MC_2009"; }
			}
			/// <summary>
			/// Gets the tags required to have data
			/// </summary>
			protected override System.Collections.Generic.List<string> RequiredTags
			{
				get
				{
					System.Collections.Generic.List<string> required = new System.Collections.Generic.List<string>();
					required.Add("1004MC_2009\\SUBJECT\\SUBJ_PROPERTY_ADDRESS.1");
					required.Add("1004MC_2009\\SUBJECT\\NBHD_SELLER_CONCESSIONS_CMNTS.1");
					required.Add("1004MC_2009\\SUBJECT\\NBHD_REO_EFFECT_CMNTS.1");
					required.Add("1004MC_2009\\SUBJECT\\NBHD_MKT_ANALYSIS_CMNTS.1");
					required.Add("1004MC_2009\\SUBJECT\\PROJ_MKT_ANALYSIS_CMNTS.1");

					return required;
				}
			}
		}
}
