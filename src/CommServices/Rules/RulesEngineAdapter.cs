/*
 * Base for rules-engine adapters: it stores the registry options and the logger for subclasses and
 * pairs the abstract Run overloads with a modal results dialog.
 */
using System.Windows.Forms;

namespace NORLETEC.CommServices.Rules
{
	[System.Runtime.InteropServices.ComVisible(false)]
	internal abstract class RulesEngineAdapter : IRulesEngineAdapter
	{
		protected IRegistryOptions RegistryOptions { get; private set; }
		protected ILogger Logger { get; private set; }

		protected RulesEngineAdapter(IRegistryOptions registryOptions, ILogger logger)
		{
			RegistryOptions = registryOptions;
			Logger = logger;
		}

		public DialogResult ShowResultsDialog(RuleResults ruleResults, ResultsDialogOptions options)
		{
			// The override permission is a plain flag taken from the options. The dialog is
			// disposed once ShowDialog returns its result.
			using (RmResultsDialog resultsForm = new RmResultsDialog(ruleResults, (options == ResultsDialogOptions.AllowOverride)))
			{
				return resultsForm.ShowDialog();
			}
		}

		public DialogResult RunAndShowDialog(string reportFilename, string ruleName, ResultsDialogOptions options)
		{
			// Exceptions thrown by Run propagate unchanged, so no dialog is shown when the rules
			// run fails.
			return ShowResultsDialog(Run(reportFilename, ruleName), options);
		}

		public DialogResult RunAndShowDialog(string reportFilename, string ruleName, string formName, int replicatedIndex, ResultsDialogOptions options)
		{
			return ShowResultsDialog(Run(reportFilename, ruleName, formName, replicatedIndex), options);
		}
		public abstract RuleResults Run(string reportFilename, string ruleName);
		public abstract RuleResults Run(string reportFilename, string ruleName, string formName, int replicatedIndex);
	}
}
