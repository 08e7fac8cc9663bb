using System.Xml.Linq;

namespace NORLETEC.Framework.NorletecXml.Models
{
    /// <summary>
    /// The XML exchange document: a root element holding one appraisal element.
    /// </summary>
    internal class NorletecXmlDocument
    {
        public const string RootName = "norletecxml";

        public NorletecXmlDocument(XDocument xmlDocument)
        {
            XmlDocument = xmlDocument;
            Appraisal = new Appraisal(xmlDocument.Root.Element("appraisal"));
        }

        public XDocument XmlDocument { get; private set; }

        public Appraisal Appraisal { get; private set; }

        public void Save(string filename)
        {
            XmlDocument.Save(filename);
        }
    }

    /// <summary>
    /// Loads an exchange document from a file or creates an empty one.
    /// </summary>
    internal static class NorletecXmlDocumentFactory
    {
        public static NorletecXmlDocument FromNorletecXmlFile(string filename)
        {
            return new NorletecXmlDocument(XDocument.Load(filename));
        }

        /// <summary>
        /// An empty document with the configuration, data and attachments elements in place.
        /// </summary>
        public static NorletecXmlDocument CreateNorletecXmlFile()
        {
            var doc = new XDocument(new XElement(NorletecXmlDocument.RootName,
                new XElement("appraisal",
                    new XElement("configuration"),
                    new XElement("data"),
                    new XElement("attachments"))));
            return new NorletecXmlDocument(doc);
        }
    }
}
