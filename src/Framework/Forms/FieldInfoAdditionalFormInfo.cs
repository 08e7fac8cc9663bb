/*
 * Moves field descriptions in and out of a compressed additional-form-info block. SaveDescriptions
 * writes each non-empty description as a field-info element, with tag-path and description
 * attributes, inside a field-info-list document and compresses it with the byte pair encoder.
 * LoadDescriptions expands such a block, parses the XML and copies each description onto the
 * fields whose tag name matches.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using NORLETEC.Framework.Utilities;

namespace NORLETEC.Framework.Forms
{
	internal class FieldInfoAdditionalFormInfo
	{
		public void LoadDescriptions(IEnumerable<IField> fields, byte[] additionalFormInfo)
		{
			var info = ExpandFieldInfo(additionalFormInfo);
			var xml = XDocument.Parse(info);
			var fieldInfoSection = xml.Descendants("field-info");

			foreach (var fieldInfo in fieldInfoSection)
			{
				string tagName = (fieldInfo.Attribute("tag-path") != null) ? fieldInfo.Attribute("tag-path").Value : string.Empty;
				string fieldDesc = (fieldInfo.Attribute("description") != null) ? fieldInfo.Attribute("description").Value : string.Empty;
				// Matching ignores case and sets every field with that tag; a tag no field has is
				// skipped, and a missing tag-path attribute only matches fields whose tag is
				// empty.
				var items = fields.Where(x => 0 == string.Compare(x.TagName, tagName, true));
				foreach (var field in items)
				{
					field.Description = fieldDesc;
				}
			}
		}

		private string ExpandFieldInfo(byte[] additionalFormInfo)
		{
			var inStream = new MemoryStream(additionalFormInfo);
			var outStream = new MemoryStream();
			IBytePairEncoder encoder = new BytePairEncoder();
			encoder.Expand(inStream, outStream);
			// Must match the encoding used by SaveDescriptions, since both use the system default
			// code page. Where that is UTF-8 the writer puts a byte order mark first, which the
			// XML parser refuses as text.
			return Encoding.Default.GetString(outStream.ToArray()).TrimStart('\uFEFF');
		}

		public AdditionalFormInfo SaveDescriptions(IEnumerable<IField> fields)
		{
			bool hasDescriptions = false;
			using (MemoryStream stream = new MemoryStream())
			{
				using (XmlTextWriter writer = new XmlTextWriter(stream, Encoding.Default))
				{
					writer.WriteStartDocument();
					writer.WriteStartElement("field-info-list");
					foreach (IField field in fields)
					{
						if (!string.IsNullOrEmpty(field.Description))
						{
							WriteFieldInfoElement(writer, field);
							hasDescriptions = true;
						}
					}
					writer.WriteEndElement();
					writer.WriteEndDocument();
					writer.Flush();

					// don't create one if we don't need it.
					if (!hasDescriptions)
					{
						// Returns null when no field has a description, so callers must accept a
						// missing block.
						return null;
					}

					// Runs inside the using blocks, so the XML stream is still open when it is
					// compressed.
					MemoryStream outStream = CompressFieldInfo(stream);
					return new AdditionalFormInfo(AdditionalFormInfoType.FieldInfoList, outStream.ToArray());
				}
			}
		}

		private MemoryStream CompressFieldInfo(MemoryStream stream)
		{
			// Writing left the position at the end; without rewinding, the encoder would read
			// nothing.
			stream.Seek(0, SeekOrigin.Begin);
			var outputStream = new MemoryStream();
			IBytePairEncoder encoder = new BytePairEncoder();
			encoder.Compress(stream, outputStream);
			outputStream.Seek(0, SeekOrigin.Begin);
			return outputStream;
		}

		private void WriteFieldInfoElement(XmlTextWriter writer, IField field)
		{
			writer.WriteStartElement("field-info");
			writer.WriteAttributeString("tag-path", field.TagName);
			writer.WriteAttributeString("description", field.Description);
			writer.WriteEndElement();
		}
	}
}
