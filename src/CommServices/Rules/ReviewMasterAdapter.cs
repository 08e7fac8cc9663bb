using System;
using System.IO;

namespace NORLETEC.CommServices.Rules
{
	[System.Runtime.InteropServices.ComVisible(false)]
	internal class ReviewMasterAdapter : RulesEngineAdapter
	{
		private NORLETEC.pdsireviewmaster.Interop.RMasterClass _rmaster;

		/// <summary>
		/// Creates the ReviewMaster COM object, initialises it with the rules folder and checks the
		/// license. Any failure is logged and rethrown, so no half-initialised adapter is returned.
		/// </summary>
		public ReviewMasterAdapter(IRegistryOptions registryOptions, ILogger logger)
			: base(registryOptions, logger)
		{
			try
			{
                Logger.Info("Create ReviewMaster object.");
				_rmaster = new NORLETEC.pdsireviewmaster.Interop.RMasterClass();

				Logger.InfoFormat("Initializing ReviewMaster object w/ rules path: '{0}'", registryOptions.RulesFolder);
				// Only a status of 1 counts as success; any other value aborts construction.
				int status = _rmaster.Init(registryOptions.RulesFolder);
				if (1 != status)
				{
					throw new InvalidOperationException("Review Master initialization failed.");
				}

                Logger.Info("Verifying RapidFile class is licensed.");
                if (!NORLETEC.Framework.FileSystem.LicenseValidator.Validate()) throw new NORLETEC.Framework.FileSystem.LicenseException();
			}
			catch (Exception ex)
			{
				Logger.ErrorFormat("Unable to create Review Master class: '{0}'", ex.Message);
				throw;
			}
		}

		public override RuleResults Run(string reportFilename, string ruleName)
		{
			Logger.Info("Running rules on complete report.");

			// An empty form name and index -1 are what this adapter passes to run the rules on the
			// whole report.
			return Run(reportFilename, ruleName, string.Empty, -1);
		}

		/// <summary>
		/// Resolves the rule file, runs the engine, and treats any status other than 1 as a
		/// failure. Results are then read back from the report file's AnalysisInfo, not from the
		/// engine. Every exception is logged with all the parameters and rethrown.
		/// </summary>
		public override RuleResults Run(string reportFilename, string ruleName, string formName, int replicatedIndex)
		{
			try
			{
				Logger.Info("Running rules, parameters to follow.");
				Logger.InfoFormat("report file.: '{0}'", reportFilename);
				Logger.InfoFormat("rule name...: '{0}'", ruleName);
				Logger.InfoFormat("form name...: '{0}'", formName);
				Logger.InfoFormat("repl idx....: '{0}'", replicatedIndex);

				string ruleFilename = GetRuleFilename(ruleName);
				Logger.InfoFormat("ruleFilename: '{0}'", ruleFilename);

				Logger.Info("running rules...");
				int status = _rmaster.RunRulesEx(reportFilename, ruleFilename, formName, replicatedIndex);

				Logger.InfoFormat("run result: '{0}'", status);
				if (1 != status)
				{
					throw new InvalidOperationException("Review Master rule run failed.");
				}

				using (NORLETEC.Framework.FileSystem.IReportFile report = new NORLETEC.Framework.FileSystem.ReportFile(reportFilename))
				{
					return new RuleResults(ruleName, report.AnalysisInfo);
				}
			}
			catch (Exception ex)
			{
				Logger.ErrorFormat("Unable to run Review Master on report:\n'{0}'\nwith rules: '{1}'\non form: '{2}', replicated index: '{3}'\n\nException: '{4}'",
					reportFilename, ruleName, formName, replicatedIndex, ex.Message);
				throw;
			}
		}

		/// <summary>
		/// Example: rules folder "…\Rules" and rule name "Std" give "…\Rules\Std.RUL". A name such
		/// as "Std.old" also maps to "Std.RUL", because the extension is replaced. A missing file
		/// throws FileNotFoundException, which Run logs and rethrows.
		/// </summary>
		private string GetRuleFilename(string ruleName)
		{
			string ruleFilename = Path.Combine(RegistryOptions.RulesFolder, ruleName);
			ruleFilename = Path.ChangeExtension(ruleFilename, ".RUL");
			if (!File.Exists(ruleFilename))
			{
				throw new FileNotFoundException(string.Format("Rule file: '{0}' not found.", ruleFilename), ruleFilename);
			}
			return ruleFilename;
		}
	}
}
