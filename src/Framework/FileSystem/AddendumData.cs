using System;
using System.Text;
using System.Windows.Forms;

namespace NORLETEC.Framework.FileSystem
{
	/// <summary>
	/// The addendum of a tag: a header and a body in RTF. The stream holds the header RTF and
	/// the body RTF, each ended by a zero character.
	/// </summary>
	internal class AddendumData : IAddendumData
	{
		private const char Terminator = '\0';

		public AddendumData(byte[] raw)
		{
			string[] parts = Encoding.Default.GetString(raw ?? new byte[0]).Split(Terminator);
			HeaderRTF = parts[0];
			BodyRTF = parts.Length > 1 ? parts[1] : string.Empty;
		}

		public AddendumData(string headerRtf, string bodyRtf)
		{
			HeaderRTF = headerRtf ?? string.Empty;
			BodyRTF = bodyRtf ?? string.Empty;
		}

		public string HeaderRTF { get; set; }

		public string BodyRTF { get; set; }

		public string HeaderText
		{
			get { return RtfToText(HeaderRTF); }
			set { HeaderRTF = TextToRtf(value); }
		}

		public string BodyText
		{
			get { return RtfToText(BodyRTF); }
			set { BodyRTF = TextToRtf(value); }
		}

		public bool IsEmpty
		{
			get { return string.IsNullOrEmpty(HeaderRTF) && string.IsNullOrEmpty(BodyRTF); }
		}

		public byte[] RawData
		{
			get { return Encoding.Default.GetBytes(HeaderRTF + Terminator + BodyRTF + Terminator); }
		}

		private static string RtfToText(string rtf)
		{
			if (string.IsNullOrEmpty(rtf))
			{
				return string.Empty;
			}

			using (RichTextBox box = new RichTextBox())
			{
				box.Rtf = rtf;
				return box.Text;
			}
		}

		private static string TextToRtf(string text)
		{
			using (RichTextBox box = new RichTextBox())
			{
				box.Text = text ?? string.Empty;
				return box.Rtf;
			}
		}
	}
}
