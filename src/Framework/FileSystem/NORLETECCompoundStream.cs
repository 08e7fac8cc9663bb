using System;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;
using STREAM = System.Runtime.InteropServices.ComTypes.IStream;


namespace NORLETEC.Framework.FileSystem
{
	/// <summary>
	/// Summary description for NORLETECCompoundStream.
	/// </summary>
	internal partial class NORLETECCompoundStream : LicensedObject, ICompoundStream, STREAM
	{
		/// <summary>
		/// Specifies if a simple compound stream contains either text or only
		/// non-printable characters. A stream with binary data must contain at 
		/// least one non-printable character. Also, a string with a length 
		/// greater than 16 must contain at least one non-printable character.
		/// </summary>
		/// <remarks>
		/// This has been public for debugging purposes
		/// </remarks>
		public enum RawDataTypes
		{
			/// <summary>
			/// Type has not yet been determined
			/// </summary>
			Unknown = 0,
			/// <summary>
			/// Raw data is uninitialized (is null)
			/// </summary>
			Null,
			/// <summary>
			/// Raw data contains at least one non-printable character
			/// </summary>
			Binary,
			/// <summary>
			/// Raw data contains only printable characters.
			/// </summary>
			Text,
			/// <summary>
			/// Raw data contains a report tag
			/// </summary>
			Tag
		};

		#region Variables

		// the following constants are the raw data offsets
		// specified in PDSI Engineering Review Manual Version 4.0, page
		// 51  Data Storage Structures, Annotated Compound File Segments
		const int TAG_HEADER_LENGTH = 16;
		const int PICKLIST_OFFSET = 0;	
		const int FLAGS_OFFSET = 2;	
		const int FORMAT_OFFSET = 4;	
		const int FONT_OFFSET = 6;		
		const int FLAGSEX_OFFSET = 7;	
		const int FORMATEX_OFFSET = 9;	
		const int RESERVED_OFFSET = 11;
		const int LENGTH_OFFSET = 14;	
		const int DATA_OFFSET = 16;		

		private byte[] _RawData;
		private RawDataTypes _DataType;
		private string _Name = string.Empty;
		#endregion

		#region Constructors
		public NORLETECCompoundStream()
		{
			_RawData = null;
			_DataType = RawDataTypes.Unknown;
		}

		public NORLETECCompoundStream(string streamName, byte[] rawData)
			: this()
		{
			if (streamName == null)
				throw new ArgumentException();

			_Name = streamName;
			_RawData = rawData;
			_DataType = RawDataTypes.Unknown;
		}

		public NORLETECCompoundStream(string streamName, string textData)
			: this()
		{
			if (streamName == null)
				throw new ArgumentException();

			_Name = streamName;
			TextData = textData;
		}

		public NORLETECCompoundStream(string streamName, MemoryStream stream)
			: this()
		{
			if (streamName == null)
				throw new ArgumentException();

			if (stream == null)
				throw new ArgumentException();

			_Name = streamName;

			// The whole stream is read, from its start whatever its current position.
			stream.Position = 0;
			_RawData = new byte[stream.Length];
			stream.Read(_RawData, 0, (int)stream.Length);
			_DataType = RawDataTypes.Unknown;
		}
		#endregion

		/// <summary>
		/// The following characters are known to cause a problem when 
		/// coming from the foxpro code.
		/// chr(129), chr(141), chr(143), chr(144), chr(157)
		/// </summary>
		/// <param name="b">The byte to be tested</param>
		/// <returns>bool value indicating it the byte is printable or not</returns>
		private static bool ByteIsText(byte b)
		{
			// Control bytes are text only for tab, line feed, vertical tab and carriage return.
			if (b < 0x20)
			{
				if (0x9 == b || 0xA == b || 0xB == b || 0xD == b)
					return true;
				return false;
			}

			// These five high bytes count as non-text even though they are above 0x20.
			if (0x81 == b || 0x8D == b || 0x8F == b || 0x90 == b || 0x9D == b)
			{
				return false;
			}
			return true;
		}

		public RawDataTypes GetRawDataType()
		{
			return GetRawDataType(_RawData);
		}

		/// <summary>
		/// Attempt to see if a byte array is text or binary
		/// It's obviously going to be wrong for short binary
		/// streams, but we just can't tell.
		/// </summary>
		/// <param name="rawData">array of bytes to test</param>
		/// <returns></returns>
		public static RawDataTypes GetRawDataType(byte[] rawData)
		{
			int count = 0;
			if (null == rawData)
				return RawDataTypes.Null;

			for (int i = 0; i < rawData.Length; i++)
			{
				if (!ByteIsText(rawData[i]))
				{
					count++;
					// This test just gets rid of strings with the known invalid character,
					// but should still return a text type
					if (i > 0x10)
						return RawDataTypes.Binary;
				}
			}

			// we want to handle the case were we were mixing text and binary
			if (count > 0 && rawData.Length >= TAG_HEADER_LENGTH)
				return RawDataTypes.Tag;

			if (0 == count)
				return RawDataTypes.Text;

			// Smaller than a Tag
			if (rawData.Length < TAG_HEADER_LENGTH)
				return RawDataTypes.Binary;

			// Only reached when rawData is empty, because then count is zero and the Text branch
			// already returned; a 0-length array gives Text, never Unknown.
			return RawDataTypes.Unknown;
		}

		public string Name
		{
			get { return _Name; }
			set { _Name = value; }
		}

		public byte[] RawData
		{
			get { return _RawData; }
			set
			{
				_RawData = value;
				_DataType = RawDataTypes.Unknown;
			}
		}

		[ComVisible(false)]
		public RawDataTypes DataType
		{
			get
			{
				// The type is worked out lazily and cached until RawData is replaced; the Force
				// methods and the TextData and TagData setters set it directly, bypassing
				// detection.
				if (RawDataTypes.Unknown == _DataType)
				{
					_DataType = this.GetRawDataType();
				}
				return _DataType;
			}

		}

		public bool IsBinary
		{
			get { return RawDataTypes.Binary == DataType; }
		}

		public bool IsText
		{
			get { return RawDataTypes.Text == DataType; }
		}

		public bool IsTag
		{
			get { return RawDataTypes.Tag == DataType; }
		}


		public string TextData
		{
			get
			{
				string data = null;
				if (RawDataTypes.Text == DataType)
				{
					// Encoding.Default is the system ANSI code page, so text read on a machine
					// with another code page can decode differently.
					data = Encoding.Default.GetString(_RawData);
				}
				return data;
			}

			set
			{
				_RawData = Encoding.Default.GetBytes(value);
				_DataType = RawDataTypes.Text;
			}
		}

		public string TagData
		{
			get
			{
				string data = null;
				if (RawDataTypes.Tag == DataType)
				{
					// Returns the bytes after the 16-byte header. It relies on the data being at
					// least 16 bytes long, which detection guarantees but ForceToTagType does not.
					data = Encoding.Default.GetString(_RawData, TAG_HEADER_LENGTH, _RawData.Length - TAG_HEADER_LENGTH);
				}
				return data;
			}

			set
			{
				byte[] buffer;
				if (RawDataTypes.Tag == DataType)
				{
					// The length field holds the encoded byte count, cast to short, so lengths
					// above 32767 wrap.
					byte[] text = Encoding.Default.GetBytes(value);
					BitConverter.GetBytes((short)text.Length).CopyTo(_RawData, LENGTH_OFFSET);

					// we need to extend _RawData
					buffer = new byte[TAG_HEADER_LENGTH + text.Length];
					Array.Copy(_RawData, buffer, TAG_HEADER_LENGTH);
					text.CopyTo(buffer, TAG_HEADER_LENGTH);
					_RawData = buffer;
				}
				else
				{
					// A non-tag stream gets a fresh zeroed header with default flag and format
					// words. The setter then calls itself recursively once, now taking the Tag
					// branch to append the text.
					buffer = new byte[TAG_HEADER_LENGTH];
					// default pickList to 1
					BitConverter.GetBytes((short)0x1).CopyTo(buffer, FLAGS_OFFSET);
					// default Format to 0x1000
					BitConverter.GetBytes((short)0x1000).CopyTo(buffer, FORMAT_OFFSET);
					_RawData = buffer;
					_DataType = RawDataTypes.Tag;
					TagData = value;
				}
			}
		}

		public UInt16 Reserved1
		{
			get
			{
				UInt16 temp = 0x0;
				if (RawDataTypes.Tag == DataType)
				{
					// Reads the two bytes at offset 0, which the offset table names the pick list.
					temp = BitConverter.ToUInt16(_RawData, PICKLIST_OFFSET);
				}

				return temp;
			}

			set
			{
				if (RawDataTypes.Tag == DataType)
				{
					BitConverter.GetBytes(value).CopyTo(_RawData, PICKLIST_OFFSET);
					return;
				}
				// All header setters throw unless the stream is a tag, while the getters return 0
				// instead.
				throw new NORLETECCompoundFileException(HResults.E_InvalidCompoundStreamFormat);
			}
		}

		public UInt16 Flags
		{
			get
			{
				UInt16 temp = 0x0;
				if (RawDataTypes.Tag == DataType)
				{
					temp = BitConverter.ToUInt16(_RawData, FLAGS_OFFSET);
				}

				return temp;
			}

			set
			{
				if (RawDataTypes.Tag == DataType)
				{
					BitConverter.GetBytes(value).CopyTo(_RawData, FLAGS_OFFSET);
					return;
				}
				throw new NORLETECCompoundFileException(HResults.E_InvalidCompoundStreamFormat);
			}
		}

		public UInt16 Format
		{
			get
			{
				UInt16 temp = 0x0;
				if (RawDataTypes.Tag == DataType)
				{
					temp = BitConverter.ToUInt16(_RawData, FORMAT_OFFSET);
				}
				return temp;
			}

			set
			{
				if (RawDataTypes.Tag == DataType)
				{
					BitConverter.GetBytes(value).CopyTo(_RawData, FORMAT_OFFSET);
					return;
				}
				throw new NORLETECCompoundFileException(HResults.E_InvalidCompoundStreamFormat);
			}
		}

		public Byte Font
		{
			get
			{
				Byte temp = 0x0;
				if (RawDataTypes.Tag == DataType)
				{
					// The font field is a single byte, so FLAGSEX_OFFSET starts at 7 and its word
					// straddles an odd offset.
					temp = _RawData[FONT_OFFSET];
				}
				return temp;
			}

			set
			{
				if (RawDataTypes.Tag == DataType)
				{
					_RawData[FONT_OFFSET] = value;
					return;
				}
				throw new NORLETECCompoundFileException(HResults.E_InvalidCompoundStreamFormat);
			}
		}

		/// <summary>
		/// Font Color ID.
		/// </summary>
		public UInt16 FlagsEx
		{
			get
			{
				UInt16 temp = 0x0;
				if (RawDataTypes.Tag == DataType)
				{
					temp = BitConverter.ToUInt16(_RawData, FLAGSEX_OFFSET);
				}
				return temp;
			}

			set
			{
				if (RawDataTypes.Tag == DataType)
				{
					BitConverter.GetBytes(value).CopyTo(_RawData, FLAGSEX_OFFSET);
					return;
				}
				throw new NORLETECCompoundFileException(HResults.E_InvalidCompoundStreamFormat);
			}
		}
		/// <summary>
		/// Font size
		/// </summary>
		public UInt16 FormatEx
		{
			get
			{
				UInt16 temp = 0x0;
				if (RawDataTypes.Tag == DataType)
				{
					temp = BitConverter.ToUInt16(_RawData, FORMATEX_OFFSET);
				}
				return temp;
			}

			set
			{
				if (RawDataTypes.Tag == DataType)
				{
					BitConverter.GetBytes(value).CopyTo(_RawData, FORMATEX_OFFSET);
					return;
				}
				throw new NORLETECCompoundFileException(HResults.E_InvalidCompoundStreamFormat);
			}
		}

		/// <summary>
		/// Length of tag text
		/// </summary>
		public UInt16 DataLength
		{
			get
			{
				UInt16 temp = 0x0;
				if (RawDataTypes.Tag == DataType)
				{
					// This is the stored header field. It is not recomputed from _RawData, so it
					// can disagree with the actual text length.
					temp = BitConverter.ToUInt16(_RawData, LENGTH_OFFSET);
				}

				return temp;
			}

		}

		/// <summary>
		/// Prepare this object to be a derived type.
		/// </summary>
		public void ForceToBinaryType()
		{
			_DataType = RawDataTypes.Binary;
		}

		public void ForceToTextType()
		{
			_DataType = RawDataTypes.Text;
		}

		public void ForceToTagType()
		{
			_DataType = RawDataTypes.Tag;
		}
	}
}
