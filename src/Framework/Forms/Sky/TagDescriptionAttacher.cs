namespace NORLETEC.Framework.Forms.Sky
{
    using System.IO;
    using System.Linq;

    using NORLETEC.Framework.Utilities;
    using NORLETEC.Framework.Utilities.CSV;
    using NORLETEC.Framework.Utilities.Factories;
    using NORLETEC.Framework.External;

    /// <summary>
    /// Attaches PDSDB descriptions to form fields.
    /// </summary>
    internal class TagDescriptionAttacher : ITagDescriptionAttacher
    {
        /// <summary>
        /// Gets or sets the location where the .csv files are stored.
        /// </summary>
        /// <value>The name of the csv directory.</value>
        public string TagDescriptionLocation { get; set; }

        /// <summary>
        /// Gets or sets the form definition location.
        /// </summary>
        /// <value>The form definition location.</value>
        public string FormDefinitionLocation { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="TagDescriptionAttacher"/> class.
        /// </summary>
        public TagDescriptionAttacher() : this(FilePathDefaults.CommonAppDataGenericForms, string.Empty)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TagDescriptionAttacher"/> class.
        /// </summary>
        /// <param name="tagDescriptionLocation">Name of the tagDescription directory.</param>
        public TagDescriptionAttacher(string tagDescriptionLocation) : this(tagDescriptionLocation, string.Empty)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TagDescriptionAttacher"/> class.
        /// </summary>
        /// <param name="tagDescriptionLocation">Name of the tagDescription directory.</param>
        /// <param name="formDefinitionLocation">Name of the form definition location.</param>
        public TagDescriptionAttacher(string tagDescriptionLocation, string formDefinitionLocation)
        {
            TagDescriptionLocation = tagDescriptionLocation;
            FormDefinitionLocation = formDefinitionLocation;
        }

        /// <summary>
        /// Attachs the descriptions out of the .csv files and saves the definition back to its file.
        /// </summary>
        /// <param name="formId">The form id.</param>
        public void Attach(string formId)
        {
            // With the default empty definition location the file is looked up relative to the
            // current directory.
            string formDefinitionFile = Path.Combine(FormDefinitionLocation, formId + ".formdef");
            var formDef = FormDefinition.FromFile(formDefinitionFile);
            Attach(formDef);
            File.WriteAllText(SecurityUtilities.SanitizeFileOrDirectoryName(formDefinitionFile), formDef.Serialize());
        }

        public void Attach(FormDefinition formDef)
        {
            // The CSV is found by form id; a form without one keeps its descriptions unchanged.
            string csvFilePath = Path.Combine(TagDescriptionLocation, formDef.Info.FormId + ".csv");
            if (!File.Exists(csvFilePath))
            {
                return;
            }

            // The true argument is taken to mean the first line is a header and is skipped.
            var csv = new CSVReaderFactory().Create(csvFilePath, true);
            foreach (var entry in csv.LineEntryList)
            {
                // The tag name is built from columns one and two, with doubled backslashes
                // collapsed into one, so rows need at least four columns or indexing throws.
                var tagname = (entry.Items[1] + entry.Items[2]).Replace("\\\\", "\\");
                // Only the first matching field gets the description, and rows with no match are
                // ignored; a later row for the same tag overwrites an earlier one.
                var field = formDef.AllFields.FirstOrDefault(f => f.IsMatch(tagname));
                if (field != null)
                {
                    field.Description = entry.Items[3];
                }
            }
        }
    }
}
