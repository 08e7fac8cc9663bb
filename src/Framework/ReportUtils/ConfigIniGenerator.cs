using System;
using NORLETEC.Framework.Forms.Sky;
using NORLETEC.Framework.FileSystem;

namespace NORLETEC.Framework.ReportUtils
{
    /// <summary>
    /// The options section values of a newly created config.ini.
    /// </summary>
    internal class ConfigIniGenerationOptions
    {
        public string MainForm { get; set; }
        public string Primary { get; set; }
        public string PakName { get; set; }
    }

    /// <summary>
    /// Fills a report's config.ini pack from form definitions.
    /// </summary>
    internal interface IConfigIniGenerator
    {
        void CreateNew(ConfigIniGenerationOptions options);
        void AddForm(string formId);
        void AddForm(string formId, int instance);
    }

    internal class ConfigIniGenerator : IConfigIniGenerator
    {
        public IFormDefinitionFactory FormDefinitionFactory { get; private set; }

        public IConfigIniFile ConfigIni { get; private set; }

        public ConfigIniGenerator(IFormDefinitionFactory formDefinitionFactory, IConfigIniFile configIni)
        {
            FormDefinitionFactory = formDefinitionFactory;
            ConfigIni = configIni;
        }

        /// <summary>
        /// Empties the pack and sets the options of a new report. The change reaches the report
        /// when the config.ini is saved.
        /// </summary>
        public void CreateNew(ConfigIniGenerationOptions options)
        {
            ConfigIni.PakEntryList.Clear();
            ConfigIni.MainForm = options.MainForm;
            ConfigIni.Primary = options.Primary;
            ConfigIni.PakName = options.PakName;
        }

        /// <summary>
        /// Adds the form with its design command line as it stands.
        /// </summary>
        public void AddForm(string formId)
        {
            var formDef = FormDefinitionFactory.GetFormDefinition(formId);
            if (formDef == null)
            {
                return;
            }
            AddEntry(formId, formDef.Info.DesignCommandLine);
        }

        /// <summary>
        /// Adds the given (1-based) instance of the form: %NUM% in the command line becomes the
        /// instance. The factory counts instances from 0.
        /// </summary>
        public void AddForm(string formId, int instance)
        {
            var formDef = FormDefinitionFactory.GetFormDefinition(formId, instance - 1);
            if (formDef == null)
            {
                return;
            }
            AddEntry(formId, formDef.Info.DesignCommandLine.Replace("%NUM%", instance.ToString()));
        }

        /// <summary>
        /// %PRIMARY% becomes the main form and the first argument (the design name) is dropped,
        /// e.g. "Header Layout,GRID4,FRML-1," gives "GRID4,FRML-1,". An entry with the same id and
        /// command line is not added twice.
        /// </summary>
        private void AddEntry(string formId, string commandLine)
        {
            commandLine = commandLine.Replace("%PRIMARY%", ConfigIni.MainForm);

            if (-1 != commandLine.IndexOf(','))
            {
                commandLine = commandLine.Substring(commandLine.IndexOf(',') + 1);
            }

            foreach (IPakEntry entry in ConfigIni.PakEntryList)
            {
                if (0 == String.Compare(entry.Moniker, formId, StringComparison.InvariantCultureIgnoreCase)
                    && 0 == String.Compare(entry.CommandLineText, commandLine, StringComparison.InvariantCultureIgnoreCase))
                {
                    return;
                }
            }

            ConfigIni.PakEntryList.Add(new PakEntry(formId, commandLine));
        }
    }
}
