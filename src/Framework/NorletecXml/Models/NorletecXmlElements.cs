using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;

namespace NORLETEC.Framework.NorletecXml.Models
{
    /// <summary>
    /// An element holding tag elements: &lt;tag name="CITY.1"&gt;value&lt;/tag&gt;.
    /// </summary>
    internal class NorletecXmlElementWithTags : NorletecXmlElement
    {
        public NorletecXmlElementWithTags(XElement xmlElement) : base(xmlElement)
        {
        }

        public string Name
        {
            get { return (string)XmlElement.Attribute("name") ?? string.Empty; }
        }

        public IEnumerable<NorletecXmlTagElement> Tags
        {
            get { return XmlElement.Elements("tag").Select(e => new NorletecXmlTagElement(e)).ToList(); }
        }

        public NorletecXmlTagElement AddTag(string name, string value)
        {
            var element = new XElement("tag", new XAttribute("name", name), value);
            XmlElement.Add(element);
            return new NorletecXmlTagElement(element);
        }
    }

    /// <summary>
    /// form@name (the form's name in the XML), form@id (its form id, when known), its own tags
    /// and its section elements.
    /// </summary>
    internal class NorletecXmlFormElement : NorletecXmlElementWithTags
    {
        public NorletecXmlFormElement(XElement xmlElement) : base(xmlElement)
        {
        }

        public string Id
        {
            get { return (string)XmlElement.Attribute("id"); }
        }

        public IEnumerable<NorletecXmlSectionElement> Sections
        {
            get { return XmlElement.Elements("section").Select(e => new NorletecXmlSectionElement(e)).ToList(); }
        }

        public NorletecXmlSectionElement AddSection(string name, int number, string type)
        {
            var element = new XElement("section", new XAttribute("name", name), new XAttribute("number", number), new XAttribute("type", type));
            XmlElement.Add(element);
            return new NorletecXmlSectionElement(element);
        }
    }

    /// <summary>
    /// section@name is the report's group (SUBJECT, COMP_SALES_3...), number the comparable's
    /// number, type subject, salescomp or other.
    /// </summary>
    internal class NorletecXmlSectionElement : NorletecXmlElementWithTags
    {
        public NorletecXmlSectionElement(XElement xmlElement) : base(xmlElement)
        {
        }

        public int Number
        {
            get { return (int?)XmlElement.Attribute("number") ?? 0; }
        }

        public string Type
        {
            get { return (string)XmlElement.Attribute("type") ?? string.Empty; }
        }

        public IEnumerable<NorletecXmlSubSectionElement> SubSections
        {
            get { return XmlElement.Elements("subsection").Select(e => new NorletecXmlSubSectionElement(e)).ToList(); }
        }
    }

    /// <summary>
    /// subsection@name and @number, a further group inside a section.
    /// </summary>
    internal class NorletecXmlSubSectionElement : NorletecXmlElementWithTags
    {
        public NorletecXmlSubSectionElement(XElement xmlElement) : base(xmlElement)
        {
        }

        public int Number
        {
            get { return (int?)XmlElement.Attribute("number") ?? 0; }
        }
    }

    /// <summary>
    /// One tag. Its value is its own text; an addendum child (heading, body) is not part of it. A
    /// value that is an XPath to an attachment, such as
    /// ../../../attachments/attachment[@key='GUID'], makes it a redirector.
    /// </summary>
    internal class NorletecXmlTagElement : NorletecXmlElement
    {
        public NorletecXmlTagElement(XElement xmlElement) : base(xmlElement)
        {
        }

        public string Name
        {
            get { return (string)XmlElement.Attribute("name") ?? string.Empty; }
        }

        public string Value
        {
            get { return string.Concat(XmlElement.Nodes().OfType<XText>().Select(t => t.Value)); }
        }

        /// <summary>
        /// The name of the section or subsection holding the tag; empty for a form's own tags.
        /// </summary>
        public string Section
        {
            get
            {
                var parent = XmlElement.Parent;
                if (parent != null && (parent.Name == "section" || parent.Name == "subsection"))
                    return (string)parent.Attribute("name") ?? string.Empty;
                return string.Empty;
            }
        }

        public bool IsRedirector
        {
            get { return Value.Contains("attachments/attachment[@key="); }
        }

        /// <summary>
        /// The attachment the redirector's XPath selects from this tag, or null.
        /// </summary>
        public NorletecXmlElement RedirectedElment
        {
            get
            {
                if (!IsRedirector)
                    return null;
                var target = XmlElement.XPathSelectElement(Value.Trim());
                return target != null && target.Name == "attachment" ? new NorletecXmlAttachmentElement(target) : null;
            }
        }
    }

    /// <summary>
    /// attachment@key, @type (photo, map), @label; image elements (image@id with a binary), a
    /// thumbnail, a sketch (sketch@format with a binary) and image-data tags.
    /// </summary>
    internal class NorletecXmlAttachmentElement : NorletecXmlElement
    {
        public NorletecXmlAttachmentElement(XElement xmlElement) : base(xmlElement)
        {
        }

        public IEnumerable<NorletecXmlImageAttachmentElement> Images
        {
            get { return XmlElement.Elements("image").Select(e => new NorletecXmlImageAttachmentElement(e)).ToList(); }
        }

        /// <summary>
        /// Adds an image numbered after those already there.
        /// </summary>
        public NorletecXmlImageAttachmentElement AddImage(string format, string value)
        {
            var element = new XElement("image", new XAttribute("id", XmlElement.Elements("image").Count() + 1));
            XmlElement.Add(element);
            var image = new NorletecXmlImageAttachmentElement(element);
            image.Binary.Format = format;
            image.Binary.Value = value;
            return image;
        }

        public NorletecXmlThumbnailElement Thumbnail
        {
            get { return new NorletecXmlThumbnailElement(XmlElement); }
        }

        public NorletecXmlSketchElement Sketch
        {
            get
            {
                var element = XmlElement.Element("sketch");
                return element == null ? null : new NorletecXmlSketchElement(element);
            }
        }

        public NorletecXmlElementWithTags ImageData
        {
            get { return new NorletecXmlElementWithTags(GetOrAddElement("image-data")); }
        }
    }

    /// <summary>
    /// image@id and its binary.
    /// </summary>
    internal class NorletecXmlImageAttachmentElement : NorletecXmlElement
    {
        public NorletecXmlImageAttachmentElement(XElement xmlElement) : base(xmlElement)
        {
        }

        public int Id
        {
            get { return (int?)XmlElement.Attribute("id") ?? 0; }
        }

        public NorletecXmlBinaryElement Binary
        {
            get { return new NorletecXmlBinaryElement(XmlElement, null); }
        }
    }

    /// <summary>
    /// The attachment's thumbnail element; it is added when its binary is first written.
    /// </summary>
    internal class NorletecXmlThumbnailElement
    {
        public NorletecXmlThumbnailElement(XElement attachmentElement)
        {
            Binary = new NorletecXmlBinaryElement(attachmentElement, "thumbnail");
        }

        public NorletecXmlBinaryElement Binary { get; private set; }
    }

    /// <summary>
    /// sketch@format (the drawing program) and the drawing's binary.
    /// </summary>
    internal class NorletecXmlSketchElement : NorletecXmlElement
    {
        public NorletecXmlSketchElement(XElement xmlElement) : base(xmlElement)
        {
        }

        public string Format
        {
            get { return (string)XmlElement.Attribute("format") ?? string.Empty; }
        }

        public NorletecXmlBinaryElement Binary
        {
            get { return new NorletecXmlBinaryElement(XmlElement, null); }
        }
    }

    /// <summary>
    /// binary@format with base64 text, under its owner element (or under the owner's child named
    /// container). Reading leaves the document unchanged; writing adds the elements.
    /// </summary>
    internal class NorletecXmlBinaryElement
    {
        private readonly XElement _owner;
        private readonly string _container;

        public NorletecXmlBinaryElement(XElement owner, string container)
        {
            _owner = owner;
            _container = container;
        }

        private XElement Find()
        {
            var parent = _container == null ? _owner : _owner.Element(_container);
            return parent == null ? null : parent.Element("binary");
        }

        private XElement FindOrAdd()
        {
            var parent = _owner;
            if (_container != null)
            {
                parent = _owner.Element(_container);
                if (parent == null)
                    _owner.Add(parent = new XElement(_container));
            }
            var binary = parent.Element("binary");
            if (binary == null)
                parent.Add(binary = new XElement("binary"));
            return binary;
        }

        public string Format
        {
            get { var e = Find(); return e == null ? string.Empty : (string)e.Attribute("format") ?? string.Empty; }
            set { FindOrAdd().SetAttributeValue("format", value); }
        }

        public string Value
        {
            get { var e = Find(); return e == null ? null : e.Value; }
            set { FindOrAdd().Value = value ?? string.Empty; }
        }

        /// <summary>
        /// The decoded bytes, or null when there is no binary or it is empty.
        /// </summary>
        public byte[] Bytes
        {
            get
            {
                var value = Value;
                return string.IsNullOrWhiteSpace(value) ? null : Convert.FromBase64String(value.Trim());
            }
        }
    }
}
