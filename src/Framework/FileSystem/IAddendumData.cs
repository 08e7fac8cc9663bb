/*
 * Declares addendum header and body as RTF and as text, with raw bytes and an empty check.
 */
namespace NORLETEC.Framework.FileSystem {
	public interface IAddendumData {
		string HeaderRTF { get; set; }
		string BodyRTF { get; set;}
		string HeaderText { get; set; }
		string BodyText { get; set; }
		bool IsEmpty { get; }
		byte[] RawData { get; }
	}
}
