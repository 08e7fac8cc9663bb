using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;

namespace NORLETEC.Framework.Forms
{
		/// <summary>
		/// Each form begins with an ASCII-Text header which describes what kind of
		/// a file this is, and other helpful information. This file header block is
		/// VERY IMPORTANT, and MUST be maintained exactly as it is written here!
		///	
		/// Character # 60 (0x3C) in the Form File Header ASCII Text is an ACII
		///control-z. When outputing the Form File Header to a file, write one byte
		///first with the full FormHeader text, then begin placing the rest of the
		///data into the file (with explicit file seeking), making sure to have the
		///first character of the FormHeader.Text still in the file, only as a
		///control-z!
		///</summary>
	[ComVisible(false)]
	class FormHeader : IFormHeader
	{
		/// <summary>
		/// Version 4, date 8, icon 2, size 4 and classifications 2 make 20 bytes, so 64 - 20 leaves
		/// 44 reserved and the block is always 64 bytes.
		/// </summary>
		protected readonly long ReservedSize = HeaderSize - 4 - 8 - 2 - 4 - 2;

		public FormHeader()
		{
			_version = 0;
			_created = DateTime.Now;
			_formIconId = StockFormIcon.Generic;
			_originalSectionSize = 0;
		}

		public static readonly string FormHeaderText = "PDSIWebForm, Copyright (c) 2000, Example Form Software Corp, Inc.";
		public static readonly int HeaderSize = 64;

		protected uint _version;
		protected DateTime _created;
		protected StockFormIcon _formIconId;
		protected uint _originalSectionSize;
		private FormClassifications _classifications;

		[Category("Header")]
		public ushort MajorVer
		{
			// High 16 bits of the version, e.g. 0x00020005 gives 2; MinorVer takes the low 16
			// bits, giving 5.
			get { return (ushort) (_version >> 16); }
		}

		[Category("Header")]
		public ushort MinorVer
		{
			get { return (ushort) (_version & 0xFFFF); }
		}

		[Category("Header")]
		public DateTime Created
		{
			get { return _created; }
			set { _created = value; }
		}

		[Category("Header")]
		public StockFormIcon Icon
		{
			get { return _formIconId; }
			set { _formIconId = value; }
		}

		[Category("Header")]
		public uint RawFormSize
		{
			get { return _originalSectionSize; }
			set { _originalSectionSize = value; }
		}

		[Category("Header")]
		public FormClassifications Classifications
		{
			get { return _classifications; }
			set { _classifications = value; }
		}

		[Category("Header")]
		public bool IsReplicated
		{
			get { return (FormClassifications.Replicated == (_classifications & FormClassifications.Replicated)); }
			set
			{
				if (value)
				{
					_classifications |= FormClassifications.Replicated;
				}
				else
				{
					_classifications &= ~FormClassifications.Replicated;
				}
			}
		}

		[Category("Header")]
		public bool IsMain
		{
			get { return (FormClassifications.Main == (_classifications & FormClassifications.Main)); }
			set
			{
				if (value)
				{
					_classifications |= FormClassifications.Main;
				}
				else
				{
					_classifications &= ~FormClassifications.Main;
				}
			}
		}

		[Category("Header")]
		public bool IsSupplemental
		{
			get { return (FormClassifications.Supplemental == (_classifications & FormClassifications.Supplemental)); }
			set
			{
				if (value)
				{
					_classifications |= FormClassifications.Supplemental;
				}
				else
				{
					_classifications &= ~FormClassifications.Supplemental;
				}
			}
		}

		[Category("Header")]
		public bool IsExhibit
		{
			get { return (FormClassifications.Exhibit == (_classifications & FormClassifications.Exhibit)); }
			set
			{
				if (value)
				{
					_classifications |= FormClassifications.Exhibit;
				}
				else
				{
					_classifications &= ~FormClassifications.Exhibit;
				}
			}
		}

		[Category("Header")]
		public bool IsBusinessManagement
		{
			get { return (FormClassifications.BusinessManagement == (_classifications & FormClassifications.BusinessManagement)); }
			set
			{
				if (value)
				{
					_classifications |= FormClassifications.BusinessManagement;
				}
				else
				{
					_classifications &= ~FormClassifications.BusinessManagement;
				}
			}
		}

		public override string ToString()
		{
			return string.Empty;
		}

		public void Load(Stream stream)
		{
			byte[] data = new byte[HeaderSize];
			if (stream.Read(data, 0, HeaderSize) != HeaderSize)
			{
				throw new FormException("Form header is incomplete.");
			}

			// Field offsets: version 0, date 4, icon 12, size 14, classifications 18; they must
			// match Save's write order.
			_version = BitConverter.ToUInt32(data, 0);
			try
			{
				// The date is stored as an OLE Automation double; values FromOADate rejects fall
				// back to 1 January 1900.
				_created = DateTime.FromOADate(BitConverter.ToDouble(data, 4));
			}
			catch (Exception)
			{
				//if date is bad just set to some default date
				_created = new DateTime(1900, 1, 1, 0, 0, 0, 0);
			}
			_formIconId = (StockFormIcon)BitConverter.ToInt16(data, 12);
			_originalSectionSize = BitConverter.ToUInt32(data, 14);
			_classifications = (FormClassifications)BitConverter.ToUInt16(data, 18);
		}

		public void Save(BinaryWriter writer)
		{
			byte[] reservedData = new byte[ReservedSize];

			writer.Write(_version);
			writer.Write(_created.ToOADate());
			writer.Write((Int16)_formIconId);
			writer.Write(_originalSectionSize);
			writer.Write((UInt16)_classifications);
			writer.Write(reservedData);
		}
	}
}
