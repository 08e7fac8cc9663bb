using System.Collections.Generic;
using System.Collections;
using System.Linq;

using NORLETEC.Framework.Forms.Sky;

namespace NORLETEC.Framework.FileSystem {
    /// <summary>Review Master information of a report.</summary>
    public interface IReviewMasterInfo {

        /// <summary>Gets the last rule file.</summary>
        string LastRuleFile { get; }

        /// <summary>Gets the last rule file description.</summary>
        string LastRuleFileDescription { get; }

        /// <summary>Gets the last checkist file.</summary>
        string LastChecklistFile { get; }

        /// <summary>Gets the description of the last checklist file.</summary>
        string LastChecklistFileDescription { get; }

        /// <summary>Gets passed YES count.</summary>
        bool PassedYes { get; }

        /// <summary>Gets passed NO count.</summary>
        bool PassedNo { get; }

        /// <summary>Gets total used rule count.</summary>
        int TotalRuleCount { get; }

        /// <summary>Gets the analysis errors path.</summary>
        string AnalysisErrorsPath { get; }

        /// <summary>Gets the alternate text ini path.</summary>
        string AlternateTextIniPath { get; }

        /// <summary>Gets a collection of all Review Master Results that are 
        /// tagged.</summary>
        IEnumerable<ITaggedRMResult> TaggedRmResults { get; }

        /// <summary>Orders the given reports taggged RM results by field 
        /// location.</summary>
        /// <remarks>A null result means the results are ordered as the 
        /// report defines them which will make the linear Review Master 
        /// results (across all fields) ordered by how they appear in the 
        /// rule file.</remarks>
        /// <param name="report">The report project to obtain form locations 
        /// with.</param>
        /// <param name="formDefFactory">The form definition factory used to
        /// look up form/field details.</param>
        /// <returns>The collection of TaggedRMResults orderly based on 
        /// keyword or page/section location, or null if not applicable.
        /// </returns>
        IOrderedEnumerable<ITaggedRMResult> OrderResultsByFormLocation(
            IReportFile report, IFormDefinitionFactory formDefFactory);

    }

    /// <summary>The Review Master results of a tag.</summary>
    public interface ITaggedRMResult {
        /// <summary>
        /// Holds the form location this result set belongs to; used when results are ordered by
        /// form location.
        /// </summary>
        long LocationId { get; set; }
        string TagName { get; set; }
        /// <summary>
        /// Read-only; the set of results for TagName.
        /// </summary>
        IEnumerable<IRMResult> Results { get; }
    }
}
