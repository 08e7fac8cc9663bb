using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace NORLETEC.CommServices.Rules {
    /// <summary>
    /// Knows how to invoke a specific NORLETEC Rules Engine and it knows who to populate the
    /// rule results from the underlying rules engine to an NORLETEC.CommServices.Rules.RuleResult instance.
    /// </summary>
	[ComVisible(false)]
    internal interface IRulesEngineAdapter {
        /// <summary>
        /// The overloads with formName and replicatedIndex run a rule against one form, or one copy
        /// of a replicated form, rather than the whole report.
        /// </summary>
        RuleResults Run(string reportFilename, string ruleName);
        RuleResults Run(string reportFilename, string ruleName, string formName, int replicatedIndex);
        /// <summary>
        /// Returns the dialog's DialogResult so callers can tell how the user closed it.
        /// </summary>
        DialogResult ShowResultsDialog(RuleResults ruleResults, ResultsDialogOptions options);
        /// <summary>
        /// Runs the rule and then shows its results, so callers need not call Run and
        /// ShowResultsDialog in turn.
        /// </summary>
        DialogResult RunAndShowDialog(string reportFilename, string ruleName, ResultsDialogOptions options);
        DialogResult RunAndShowDialog(string reportFilename, string ruleName, string formName, int replicatedIndex, ResultsDialogOptions options);
    }

}
