using System;
using System.Text;
using NORLETEC.Framework.Utilities;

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
			get { return string.IsNullOrEmpty(HeaderRTF) ? string.Empty : RtfUtilities.Strip(HeaderRTF); }
			set { HeaderRTF = RtfUtilities.Wrap(value ?? string.Empty); }
		}

		public string BodyText
		{
			get { return string.IsNullOrEmpty(BodyRTF) ? string.Empty : RtfUtilities.Strip(BodyRTF); }
			set { BodyRTF = RtfUtilities.Wrap(value ?? string.Empty); }
		}

		public bool IsEmpty
		{
			get { return string.IsNullOrEmpty(HeaderRTF) && string.IsNullOrEmpty(BodyRTF); }
		}

		public byte[] RawData
		{
			get { return Encoding.Default.GetBytes(HeaderRTF + Terminator + BodyRTF + Terminator); }
		}
	}
}
