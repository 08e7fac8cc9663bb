/*
 * Declares one pak entry: full text, moniker, command line, indexed arguments and its kind.
 */
namespace NORLETEC.Framework.FileSystem {
	public interface IPakEntry {
		string CompleteEntry { get; }
		string Moniker { get; set; }
		string CommandLineText { get; set; }
		bool IsForm { get; }
		bool IsAttachment { get; }
		string GetCmdArgument(int index);
	}
}
