namespace NORLETEC.Framework.Tags
{
	/// <summary>
	/// The parts of a tag path: {Form}\{Group}\{Tag.n}, {Form}\{Tag.n} or {Form}\UAD\{Group}\{Tag.n},
	/// stored under \DATA, or under \ORDER for the order form.
	/// </summary>
	public interface ITagNameDescriptor
	{
		string FormName { get; }

		/// <summary>
		/// The 0-based instance of the form.
		/// </summary>
		int FormIteration { get; }

		string GroupName { get; }

		FormGroup GroupType { get; }

		/// <summary>
		/// The number of an iterated group (COMP_SALES_3 gives 3), -1 when the group has none.
		/// </summary>
		int GroupIteration { get; }

		/// <summary>
		/// The last part of the path, with its .n.
		/// </summary>
		string TagName { get; }

		bool IsUAD { get; }

		/// <summary>
		/// True when the path names no form tag (a bare name, or a path under another root
		/// storage such as \ANALYSIS); such paths are used as they are.
		/// </summary>
		bool IsNonConformingTag { get; }

		/// <summary>
		/// The path below the data root: FORM\GROUP\TAG.n.
		/// </summary>
		string TagDataPath { get; }

		/// <summary>
		/// The full path in the report: \DATA\FORM\GROUP\TAG.n (\ORDER\GROUP\TAG.n for the order form).
		/// </summary>
		string FullTagDataPath { get; }

		/// <summary>
		/// The full path of the tag's addendum stream, empty for a non-conforming tag.
		/// </summary>
		string FullTagAddenumPath { get; }
	}
}
