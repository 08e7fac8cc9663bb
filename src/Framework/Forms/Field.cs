/*
 * Describes one form field: its tag, description, flag and format bits, its place in the page,
 * section, subsection and field hierarchy, and the rectangles it covers. Write and Read move a
 * binary record in one fixed order, with the helper FormObject doing the primitive encoding.
 * Location indices start at -1, meaning unset, and Write refuses a field whose page, section or
 * subsection is still unset. The description and the form index are not part of this record.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

namespace NORLETEC.Framework.Forms
{
	[Serializable]
	[DebuggerDisplay("sample text {Description}: {TagName}")]
	[ComVisible(false)]
	internal class Field : IField
	{
		/// <summary>
		/// Serves Read and Write as the encoder and decoder of strings, bytes and rectangles.
		/// </summary>
		public FormObject FormObject = new FormObject();

		/// <summary>
		/// Stored as sbyte and short to match the one-byte and two-byte widths of the binary
		/// record; -1 means the location is not yet set.
		/// </summary>
		private sbyte _FormIndex;
		private sbyte _PageIndex;
		private sbyte _SectionIndex;
		private sbyte _SubSectionIndex;
		private short _FieldIndex;

		public Field()
		{
			TagName = string.Empty;
			Description = string.Empty;

			RawFlags = 0;
			RawFormat = 0;

			_FormIndex = -1;
			_PageIndex = -1;
			_SectionIndex = -1;
			_SubSectionIndex = -1;
			_FieldIndex = -1;

			Positions = new List<Rectangle>();
			Cleared = false;
		}

		public Field(string sTagName, string sDescription, FieldFlags Flags, FieldFormat Format,
					sbyte nForm, sbyte nPage, sbyte nSection, sbyte nSubSection, short nField)
		{
			TagName = sTagName;
			Description = sDescription;

			// Flags and format are kept as raw bits, so values with bits the enums do not name
			// still survive a Write and Read.
			RawFlags = (uint)Flags;
			RawFormat = (uint)Format;

			_FormIndex = nForm;
			_PageIndex = nPage;
			_SectionIndex = nSection;
			_SubSectionIndex = nSubSection;
			_FieldIndex = nField;

			Positions = new List<Rectangle>();
			Cleared = false;
		}

		public Field(string sTagName, string sDescription, FieldFlags Flags, FieldFormat Format)
		{
			TagName = sTagName;
			Description = sDescription;

			RawFlags = (uint)Flags;
			RawFormat = (uint)Format;

			_FormIndex = -1;
			_PageIndex = -1;
			_SectionIndex = -1;
			_SubSectionIndex = -1;
			_FieldIndex = -1;

			Positions = new List<Rectangle>();
			Cleared = false;
		}

		#region IField Members

		[Category("Field")]
		public string TagName { get; set; }

		[Category("Field")]
		public string Description { get; set; }
		[Category("Field")]
		public FieldFlags Flags
		{
			get { return (FieldFlags)RawFlags; }
		}

		[Category("Field")]
		[XmlIgnore]
		public FieldFormat Format
		{
			get { return (FieldFormat)RawFormat; }
		}

		public uint RawFlags
		{
			get;
			set;
		}

		public uint RawFormat
		{
			get;
			set;
		}

		[Category("Location")]
		public int FormIndex
		{
			get { return _FormIndex; }
			// The int is narrowed to sbyte on storage, so the getter only returns values in
			// -128..127.
			set { _FormIndex = (sbyte)value; }
		}

		[Category("Location")]
		public int PageIndex
		{
			get { return _PageIndex; }
			set { _PageIndex = (sbyte)value; }
		}

		[Category("Location")]
		public int SectionIndex
		{
			get { return _SectionIndex; }
			set { _SectionIndex = (sbyte)value; }
		}

		[Category("Location")]
		public int SubSectionIndex
		{
			get { return _SubSectionIndex; }
			set { _SubSectionIndex = (sbyte)value; }
		}

		[Category("Location")]
		public int FieldIndex
		{
			get { return _FieldIndex; }
			set { _FieldIndex = (short)value; }
		}

		[Category("Field")]
		public List<Rectangle> Positions { get; set; }

		[Category("Field")]
		[XmlIgnore]
		public bool Cleared { get; set; }

		/// <summary>
		/// This property is implemented as an ordinary property in order to avoid serialization conflicts in the end.
		/// </summary>
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[XmlIgnore]
		[Category("Field")]
		public IForm ParentForm
		{
			get;
			set;
		}
		#endregion
		public override string ToString()
		{
			return string.Format("{0}: {1}", Description, TagName);
		}
		#region CodeAnalysis exclusions
		[SuppressMessage("Microsoft.Usage", "CA2232:MarkWindowsFormsEntryPointsWithStaThread", Justification = "This entry point is only used in a very specialized testing situation")]
		#endregion

		public void Write(BinaryWriter writer, string sAdjTagName, int nPathIdx)
		{
			// Only page, section and subsection are checked; the form index is never written and
			// the field index may still be -1.
			if ((-1 == _PageIndex) ||
				 (-1 == _SectionIndex) ||
				 (-1 == _SubSectionIndex))
			{
				throw new Exception("Invalid Page, Section and/or SubSection in ZooFormField.Write()");
			}

			// The tag written is the caller's adjusted name, not TagName, and Read later loads it
			// into TagName.
			FormObject.WriteString(sAdjTagName, writer);

			// The path index is one byte; 255 stands for -1 (no path).
			writer.Write((Byte)nPathIdx);

			// Each becomes four bytes carrying the same bits as RawFlags and RawFormat.
			writer.Write((int)Flags);
			writer.Write((int)Format);

			writer.Write((Byte)_PageIndex);
			writer.Write((Byte)_SectionIndex);
			writer.Write((Byte)_SubSectionIndex);
			// In the default unchecked context -1 goes out as 0xFFFF, which ReadInt16 turns back
			// into -1.
			writer.Write((UInt16)_FieldIndex);

			// The count is one byte, so at most 255 rectangles can be recorded.
			if (Positions.Count > Byte.MaxValue)
			{
				throw new Exception("Too many positions in ZooFormField.Write()");
			}
			writer.Write((Byte)Positions.Count);
			for (int nIndex = 0; nIndex < Positions.Count; nIndex++)
			{
				FormObject.WriteRectangle(Positions[nIndex], writer);
			}
		}

		#region CodeAnalysis exclusions
		[SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "object", Justification = "Sadly this is the .Net 2.0 API Guidelines name")]
		#endregion

		public void Read(Stream stream, out int nPathIdx)
		{
			int nLength = 0;
			// Cleared first so reading into a reused Field replaces its rectangles rather than
			// appending to them.
			Positions.Clear();
			TagName = FormObject.ReadString(stream);
			// The byte is unsigned, except 255, which stands for -1 (no path).
			nPathIdx = FormObject.ReadByte(stream);
			nPathIdx = (-1 == nPathIdx) ? -1 : (byte)nPathIdx;

			// Read in exactly the order Write puts them; a change to either side must be matched
			// on the other.
			RawFlags = (uint)FormObject.ReadInt32(stream);
			RawFormat = (uint)FormObject.ReadInt32(stream);

			// Each byte comes back as a signed value, matching the sbyte fields, so every value
			// Write can emit round-trips unchanged.
			_PageIndex = FormObject.ReadByte(stream);
			_SectionIndex = FormObject.ReadByte(stream);
			_SubSectionIndex = FormObject.ReadByte(stream);
			_FieldIndex = FormObject.ReadInt16(stream);
			// The count byte is unsigned, 0..255.
			nLength = (byte)FormObject.ReadByte(stream);

			for (int nIndex = 0; nIndex < nLength; nIndex++)
			{
				Rectangle rect = FormObject.ReadRectangle(stream);
				Positions.Add(rect);
			}
		}
	}
}
