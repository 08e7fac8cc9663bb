using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace NORLETEC.Framework.NorletecXml.Models
{
    /// <summary>
    /// Base of every wrapper: the element it stands for.
    /// </summary>
    internal abstract class NorletecXmlElement
    {
        protected NorletecXmlElement(XElement xmlElement)
        {
            XmlElement = xmlElement;
        }

        public XElement XmlElement { get; private set; }

        /// <summary>
        /// The named child, added when it is missing.
        /// </summary>
        protected XElement GetOrAddElement(string name)
        {
            var element = XmlElement.Element(name);
            if (element == null)
            {
                element = new XElement(name);
                XmlElement.Add(element);
            }
            return element;
        }
    }

    /// <summary>
    /// The appraisal element: configuration, data (the forms) and attachments.
    /// </summary>
    internal class Appraisal : NorletecXmlElement
    {
        public Appraisal(XElement xmlElement) : base(xmlElement)
        {
        }

        public NorletecXmlConfigurationElement Configuration
        {
            get { return new NorletecXmlConfigurationElement(GetOrAddElement("configuration")); }
        }

        public NorletecXmlDataElement Data
        {
            get { return new NorletecXmlDataElement(GetOrAddElement("data")); }
        }

        public NorletecXmlAttachmentsElement Attachments
        {
            get { return new NorletecXmlAttachmentsElement(GetOrAddElement("attachments")); }
        }
    }

    /// <summary>
    /// configuration: the primary form's name in primary-form, the pack list in pack.
    /// </summary>
    internal class NorletecXmlConfigurationElement : NorletecXmlElement
    {
        public NorletecXmlConfigurationElement(XElement xmlElement) : base(xmlElement)
        {
        }

        public string PrimaryForm
        {
            get { return (string)XmlElement.Element("primary-form"); }
            set { GetOrAddElement("primary-form").Value = value ?? string.Empty; }
        }
    }

    /// <summary>
    /// data: one form element per form of the report.
    /// </summary>
    internal class NorletecXmlDataElement : NorletecXmlElement
    {
        public NorletecXmlDataElement(XElement xmlElement) : base(xmlElement)
        {
        }

        public IEnumerable<NorletecXmlFormElement> Forms
        {
            get { return XmlElement.Elements("form").Select(e => new NorletecXmlFormElement(e)).ToList(); }
        }

        public NorletecXmlFormElement AddForm(string name, bool isPrimary)
        {
            var element = new XElement("form", new XAttribute("name", name));
            if (isPrimary)
                element.Add(new XAttribute("primary", "true"));
            XmlElement.Add(element);
            return new NorletecXmlFormElement(element);
        }
    }

    /// <summary>
    /// attachments: the images and sketches that tags point at by key.
    /// </summary>
    internal class NorletecXmlAttachmentsElement : NorletecXmlElement
    {
        public NorletecXmlAttachmentsElement(XElement xmlElement) : base(xmlElement)
        {
        }

        public NorletecXmlAttachmentElement AddAttachment(string type, string label, string key)
        {
            var element = new XElement("attachment", new XAttribute("key", key), new XAttribute("type", type), new XAttribute("label", label));
            XmlElement.Add(element);
            return new NorletecXmlAttachmentElement(element);
        }
    }
}
