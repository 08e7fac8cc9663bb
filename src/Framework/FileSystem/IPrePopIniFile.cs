/*
 * Extends the ini file with inserting a prepop value, optionally across a folder and its
 * subfolders.
 */
namespace NORLETEC.Framework.FileSystem {
	public interface IPrePopIniFile : IIniFile {
		void InsertPrePop(string prePopValue, bool iterateFolder, bool iterateSubFolders);
		void InsertPrePop(string prePopValue, bool iterateFolder, bool iterateSubFolders, bool enabled, bool doAlways);
	}
}
