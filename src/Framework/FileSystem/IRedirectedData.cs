namespace NORLETEC.Framework.FileSystem {
	/// <summary>
	/// Marks the data that a tag redirects to separate streams of the report file (images,
	/// sketches, signatures).
	/// </summary>
	public interface IRedirectedData {
	}
}
