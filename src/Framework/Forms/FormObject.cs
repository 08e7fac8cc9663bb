/*
 * Encodes and decodes the primitives of the form binary format: length-prefixed ISO-8859-1
 * strings, rectangles as left, top, right and bottom ints, points, LOGFONT records with a
 * fixed-width face name, and bitmaps prefixed by their byte count. Writers go through a
 * BinaryWriter, while readers pull raw bytes from a Stream into scratch buffers held by the
 * instance, so one instance should not be read from two threads at once. Lengths taken from the
 * stream pass CheckLength before any buffer is allocated.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Drawing;
using NORLETEC.Framework.InteropServices;
using NORLETEC.Framework.Forms.Collections;


namespace NORLETEC.Framework.Forms
{
	[ComVisible(false)]
	[DebuggerDisplay("{Id} - '{Name}'")]
	internal class FormObject : IFormObject
	{
		protected int m_nEmptyInt = 0;
		#region IFormObject Members
		/// <summary>
		/// Gets the id for this <see cref=" IFormObject"/> instance.
		/// </summary>
		/// <value>The id for this <see cref=" IFormObject"/> instance.</value>
		public int Id
		{
			get { return _id; }
		}

		/// <summary>
		/// Gets or sets the name of this <see cref=" IFormObject"/> instance.
		/// </summary>
		/// <value>The name for this <see cref=" IFormObject"/> instance.</value>
		public virtual string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		public FieldCollection Fields
		{
			get;
			set;
		}

		#endregion
		/// <summary>
		/// A single-byte encoding, so WriteString's byte count equals the string's length, which is
		/// what goes in the prefix.
		/// </summary>
		protected System.Text.Encoding m_Encoding = System.Text.Encoding.GetEncoding("iso-8859-1");

		protected byte[] m_ByteBuffer = new Byte[1];
		protected byte[] m_WordBuffer = new Byte[2];
		protected byte[] m_DWordBuffer = new Byte[4];
		/// <summary>
		/// Stays -1 unless the two-argument constructor sets an id.
		/// </summary>
		protected int _id = -1;
		protected string _name = string.Empty;

		public FormObject()
		{
		}

		public FormObject(int id, string name)
		{
			_id = id;
			_name = name;
		}



		/// <summary>
		/// Writes the specified bitmap to disk.
		/// </summary>
		/// <param name="bitmapPath">The bitmap path.</param>
		/// <param name="writer">The writer.</param>
		public void WriteBitmap(string bitmapPath, BinaryWriter writer)
		{
			// Copies the file's bytes unchanged behind a four-byte length, the layout ReadBitmap
			// expects.
			using (FileStream fs = new FileStream(bitmapPath, FileMode.Open, FileAccess.Read))
			{
				byte[] bits = new byte[fs.Length];
				fs.Read(bits, 0, bits.Length);
				writer.Write((uint)bits.Length);
				writer.Write(bits);
			}
		}



		/// <summary>
		/// Writes the specified bitmap to disk.
		/// </summary>
		/// <param name="bitmap">The bitmap.</param>
		/// <param name="writer">The writer.</param>
		public void WriteBitmap(Bitmap bitmap, BinaryWriter writer)
		{
			MemoryStream temp = new MemoryStream();
			// Saving in the bitmap's own RawFormat keeps its encoded format rather than converting
			// it.
			bitmap.Save(temp, bitmap.RawFormat);
			byte[] bits = temp.ToArray();
			writer.Write((uint)bits.Length);
			writer.Write(bits);
		}

		public void WriteString(string sStr, BinaryWriter writer)
		{
			byte[] chars = new byte[sStr.Length];
			m_Encoding.GetBytes(sStr, 0, sStr.Length, chars, 0);
			// The prefix is four little-endian bytes; "Tag" is written as 03 00 00 00 followed by
			// three bytes.
			writer.Write(sStr.Length);
			writer.Write(chars);
		}

		public void WriteRectangle(Rectangle rect, BinaryWriter writer)
		{
			// Right and Bottom are written instead of width and height; a Rectangle at 10,20 sized
			// 30 by 40 goes out as 10, 20, 40, 60, and ReadRectangle turns it back into size 30 by
			// 40.
			writer.Write(rect.Left);
			writer.Write(rect.Top);
			writer.Write(rect.Right);
			writer.Write(rect.Bottom);
		}

		public void WritePoint(Point pt, BinaryWriter writer)
		{
			writer.Write(pt.X);
			writer.Write(pt.Y);
		}

		public void WriteLogFont(LOGFONT logfont, BinaryWriter writer)
		{
			writer.Write(logfont.lfHeight);
			writer.Write(logfont.lfWidth);
			writer.Write(logfont.lfEscapement);
			writer.Write(logfont.lfOrientation);
			writer.Write(logfont.lfWeight);
			writer.Write(logfont.lfItalic);
			writer.Write(logfont.lfUnderline);
			writer.Write(logfont.lfStrikeOut);
			writer.Write(logfont.lfCharSet);
			writer.Write(logfont.lfOutPrecision);
			writer.Write(logfont.lfClipPrecision);
			writer.Write(logfont.lfQuality);
			writer.Write(logfont.lfPitchAndFamily);

			// The face name uses the system default code page and is zero-padded up to LF_FACESIZE
			// bytes, filling the bytes ReadLogFont decodes from offset 28.
			byte[] chars = System.Text.Encoding.Default.GetBytes(logfont.lfFaceName);
			writer.Write(chars);

			byte fill = 0;
			for (int lp = chars.Length; lp < Constants.LF_FACESIZE; lp++)
			{
				writer.Write(fill);
			}
		}

		public string ReadString(Stream stream)
		{
			var str = string.Empty;
			try
			{
				// Any failure, such as a negative or oversized length rejected by CheckLength, is
				// traced and yields an empty string instead of an exception.
				stream.Read(m_DWordBuffer, 0, 4);
				var strLen = BitConverter.ToInt32(m_DWordBuffer, 0);
				CheckLength(stream, strLen);

				// allocate a buffer for total letters and MBCS
				byte[] chars = new byte[strLen];
				stream.Read(chars, 0, strLen);

				str = m_Encoding.GetString(chars);
			}
			catch (Exception e)
			{
				Trace.WriteLine(e);
			}
			return str;
		}

		public sbyte ReadByte(Stream stream)
		{
			stream.Read(m_WordBuffer, 0, 1);
			// The sbyte cast keeps the byte just read, so 0xFF comes back as -1 and 0x80 as -128;
			// callers cast to byte to recover 0..255.
			return (sbyte)BitConverter.ToChar(m_WordBuffer, 0);
		}

		public short ReadInt16(Stream stream)
		{
			stream.Read(m_WordBuffer, 0, 2);
			return BitConverter.ToInt16(m_WordBuffer, 0);
		}

		public int ReadInt32(Stream stream)
		{
			stream.Read(m_DWordBuffer, 0, 4);
			return BitConverter.ToInt32(m_DWordBuffer, 0);
		}

		public Rectangle ReadRectangle(Stream stream)
		{
			byte[] data = new byte[4 * 4]; // 4 ints * 4 bytes each

			stream.Read(data, 0, 4 * 4);
			int nLeft = BitConverter.ToInt32(data, 0);
			int nTop = BitConverter.ToInt32(data, 4);
			int nRight = BitConverter.ToInt32(data, 8);
			int nBottom = BitConverter.ToInt32(data, 12);

			// Rectangle's constructor takes Location and Size, therefore
			// we need to calculate the latter based on RECT fields
			Rectangle rect = new Rectangle(nLeft, nTop, (nRight - nLeft), (nBottom - nTop));
			return rect;
		}

		public Point ReadPoint(Stream stream)
		{
			byte[] data = new byte[2 * 4]; // 2 ints * 4 bytes each

			stream.Read(data, 0, 2 * 4);
			int nLeft = BitConverter.ToInt32(data, 0);
			int nTop = BitConverter.ToInt32(data, 4);

			Point pt = new Point(nLeft, nTop);
			return pt;
		}

		public LOGFONT ReadLogFont(Stream stream)
		{
			LOGFONT logfont = new LOGFONT();
			// Reads the struct's marshalled size at once and decodes it by fixed offsets: five
			// ints at 0 to 16, eight single bytes at 20 to 27, then the face name.
			int nSize = Marshal.SizeOf(logfont);

			byte[] data = new byte[nSize];

			stream.Read(data, 0, nSize);
			logfont.lfHeight = BitConverter.ToInt32(data, 0);
			logfont.lfWidth = BitConverter.ToInt32(data, 4);
			logfont.lfEscapement = BitConverter.ToInt32(data, 8);
			logfont.lfOrientation = BitConverter.ToInt32(data, 12);
			logfont.lfWeight = BitConverter.ToInt32(data, 16);
			logfont.lfItalic = data[20];
			logfont.lfUnderline = data[21];
			logfont.lfStrikeOut = data[22];
			logfont.lfCharSet = data[23];
			logfont.lfOutPrecision = data[24];
			logfont.lfClipPrecision = data[25];
			logfont.lfQuality = data[26];
			logfont.lfPitchAndFamily = data[27];
			// Trailing zero padding is decoded too, so the name keeps it as '\0' characters.
			logfont.lfFaceName = System.Text.Encoding.Default.GetString(data, 28, Constants.LF_FACESIZE);
			return logfont;
		}

		public Bitmap ReadBitmap(Stream stream)
		{
			//http://msdn.microsoft.com/library/en-us/gdicpp/GDIPlus/Introduction/WhichVersionofGDIPlusAmI.asp
			Bitmap bmp = null;
			int nImageSize = ReadInt32(stream);
			// A bad length throws InvalidDataException out of this method, while an undecodable
			// image only yields null.
			CheckLength(stream, nImageSize);

			byte[] data = new byte[nImageSize];
			stream.Read(data, 0, data.Length);
			try
			{
				MemoryStream localStream = new MemoryStream(data);
				// GDI+ keeps reading from localStream for the bitmap's lifetime, so the stream is
				// left open.
				bmp = new Bitmap(localStream);
			}
			catch (Exception e)
			{
				Trace.WriteLine(e);
			}
			return bmp;
		}

		private static void CheckLength(Stream stream, int length)
		{
			// On a stream that cannot seek, only negative lengths are rejected; on a seekable one
			// with 100 bytes left, a length of 120 throws.
			if (length < 0 || (stream.CanSeek && length > stream.Length - stream.Position))
			{
				throw new InvalidDataException("Length exceeds the remaining data in the stream.");
			}
		}
	}
}
