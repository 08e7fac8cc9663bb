namespace NORLETEC.Framework.FileSystem {
	/// <summary>
	/// Keeps track of all the fontinfo structures available for use.
	/// </summary>
	public interface IFontInfo {
		ReportFontInfo AddendumFont { get; }
		ReportFontInfo AddendumHeaderFont { get; }
		/// <summary>
		/// The indexer runs from 0 to Count - 1; Add returns the index of the entry it added.
		/// </summary>
		ReportFontInfo this[int index] { get; }
		int Count { get; }
		int Add(ReportFontInfo fontInfo);
	}

}
