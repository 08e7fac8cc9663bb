namespace NORLETEC.Framework.Extensions {
  using System.Collections.Generic;
  using System.Xml.Linq;
  using NORLETEC.Framework.NorletecXml.Models;

  /// <summary>
  /// Reads the XML exchange document (root, appraisal, data, form@name, tag@name, attachments with
  /// image and thumbnail binaries) without the model classes.
  /// </summary>
  static class XmlExtensions {
    /// <summary>
    /// The appraisal's data element, which holds the forms.
    /// </summary>
    public static XElement DataElement(this XDocument document)                 { return document.Root.Element("appraisal").Element("data"); }
    public static IEnumerable<XElement> FormDescendants(this XElement element)   { return element.Descendants("form"); }
    /// <summary>
    /// The form's own tag elements, not those of its sections.
    /// </summary>
    public static IEnumerable<XElement> TagElements(this XElement formElement)   { return formElement.Elements("tag"); }
    public static string FormName(this XElement formElement)                     { return (string)formElement.Attribute("name") ?? string.Empty; }
    public static string TagName(this XElement tagElement)                       { return (string)tagElement.Attribute("name") ?? string.Empty; }

    /// <summary>
    /// The bytes of an attachment's first image, or null when it has none.
    /// </summary>
    public static byte[] ImageBinaryValue(this XElement attachmentElement) {
      var image = attachmentElement.Element("image");
      return image == null ? null : new NorletecXmlBinaryElement(image, null).Bytes;
    }

    /// <summary>
    /// The bytes of an attachment's thumbnail, or null when it has none.
    /// </summary>
    public static byte[] ThumbnailBinaryValue(this XElement attachmentElement) {
      return new NorletecXmlBinaryElement(attachmentElement, "thumbnail").Bytes;
    }
  }
}
