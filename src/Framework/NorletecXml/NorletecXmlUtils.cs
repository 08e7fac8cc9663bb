/*
 * Copies pack information between a NORLETEC XML file and a report file. AddPackElement writes the
 * report's form items into the XML's configuration/pack element. MergePacks goes the other way,
 * adding a pak entry to the report's default config ini for each empty, named form in the XML's
 * data element.
 */
using System.Linq;
using System.Xml.Linq;
using NORLETEC.Framework.FileSystem;
using NORLETEC.Framework.Forms.Sky;
using NORLETEC.Framework.ReportUtils;

namespace NORLETEC.Framework.NorletecXml
{
    class NorletecXmlUtils : INorletecXmlUtils
    {
        readonly IFormDefinitionFactory _formDefFactory;

        public NorletecXmlUtils(IFormDefinitionFactory formDefFactory)
        {
            _formDefFactory = formDefFactory;
        }

        /// <summary>
        /// Returns without saving when the appraisal or configuration element is missing; otherwise
        /// it saves over the same XML file. Entries are appended, so a second call adds every form
        /// again.
        /// </summary>
        public void AddPackElement(string norletecXmlFilename, string norletecFilename)
        {
            XDocument doc = XDocument.Load(norletecXmlFilename);

            if (doc.Root == null)
                return;

            XElement appraisalElement = doc.Root.Element("appraisal");
            if (appraisalElement == null)
                return;

            XElement configElement = appraisalElement.Element("configuration");
            if (configElement == null)
                return;

            XElement packElement = configElement.Element("pack");
            if (packElement == null)
            {
                packElement = new XElement("pack");
                configElement.Add(packElement);
            }

            using (INorletecDocument norletecDoc = new NorletecDocumentFactory(_formDefFactory).Create(norletecFilename))
            {
                foreach (IDocumentItem docItem in norletecDoc.Items)
                {
                    if (docItem is IFormDocumentItem)
                    {
                        XElement packEntryElement = new XElement("pack-entry");
                        packEntryElement.Add(new XElement("form", docItem.Name));
                        packEntryElement.Add(new XElement("entry", docItem.PakEntry));
                        packElement.Add(packEntryElement);
                    }
                }
            }

            doc.Save(norletecXmlFilename);
        }

        /// <summary>
        /// Only form elements that have no child elements, have a name attribute, and have a
        /// definition that is found get added. The config ini is saved once after the loop, even
        /// when nothing was added.
        /// </summary>
        public void MergePacks(string norletecXmlFilename, string norletecFilename)
        {
            XDocument doc = XDocument.Load(norletecXmlFilename);

            if (doc.Root == null)
                return;

            XElement appraisalElement = doc.Root.Element("appraisal");
            if (appraisalElement == null)
                return;

            XElement dataElement = appraisalElement.Element("data");
            if (dataElement == null)
                return;

            var forms = dataElement.Elements("form");
            if (forms == null)
                return;

            using (IReportFile reportFile = new ReportFile(norletecFilename))
            {
                IConfigIniFile configIni = reportFile.DefaultConfigIniFile;
                for (int i = 0; i < forms.Count(); i++)
                {
                    XElement formElement = forms.ElementAt(i);
                    XAttribute nameAttribute = formElement.Attribute("name");
                    if (!formElement.HasElements && nameAttribute != null)
                    {
                        var formDef = _formDefFactory.GetFormDefinition(nameAttribute.Value);
                        if (formDef != null)
                        {
                            // The design name, the command line's first argument, is not part of a pack entry.
                            string commandLine = formDef.Info.DesignCommandLine;
                            // When the command line has no comma, IndexOf returns -1 and the whole
                            // line is kept. For example, photopage,PHOTOPAGE,1 gives PHOTOPAGE,1.
                            IPakEntry entry = new PakEntry(nameAttribute.Value, commandLine.Substring(commandLine.IndexOf(',') + 1));
                            configIni.PakEntryList.Add(entry);
                        }
                    }
                }
                configIni.Save();
            }
        }
    }
}
