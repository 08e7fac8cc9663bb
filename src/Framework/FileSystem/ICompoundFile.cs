/*
 * Declares a disposable, folder-like view of a compound file. A caller opens a file by name and
 * mode, moves a current working folder, and creates, renames or deletes storages and streams by
 * path. Streams can be read and written as objects, copied to and from disk files, or handled as
 * byte arrays, and names can be listed by pattern. Two events report stream reads and writes.
 */
using System;

namespace NORLETEC.Framework.FileSystem {
	public interface ICompoundFile :
		IDisposable
	{
		bool IsOpen { get; }
		string Filename { get; }
		string CWD { get; }
		bool Open(string filename, LegacyOpenFlags mode);
		void Close();

		int    GetStreamLength(string streamName);
		int    InsertStream(string streamName, string filename);
		int    ExtractStream(string streamName, string filename);
		ICompoundStream ReadStream(string streamName);
		int WriteStream(ICompoundStream stream);
		string[] GetStreamNames(string folder);
		string[] GetStreamNames(string folder, string searchPattern);
		string[] GetStreamNames(string folder, string searchPattern, bool includeSubStorages);
		string[] GetStorageNames(string folder);
		string[] GetStorageNames(string folder, string searchPattern);
		string[] GetStorageNames(string folder, string searchPattern, bool includeSubStorages);
		/// <summary>
		/// FindNext takes no search arguments, so it continues from state left by an earlier
		/// FindFirst.
		/// </summary>
		string FindFirst(string searchPath, FindFirstFlags options);
		string FindNext();

		bool HasFolder(string folder);
		bool ChDir(string path);
		bool RmDir(string path);
		bool MkDir(string path);
		void DeleteTag(string path);

		bool Rename(string oldName, string newName);
		bool DelFile(string path);
		bool DelDirectory(string path);

		byte[] ReadAllBytes(string path);
		void WriteAllBytes(string path, byte[] bytes);

		/// <summary>
		/// The true flag makes any call to these three members a compile error rather than a
		/// warning.
		/// </summary>
		[Obsolete("Use IniFile Classes instead.",true)]
		void FlushInis();
		[Obsolete("Use IniFile Classes instead.",true)]
		string GetProfileString(string section, string key, string defaultValue, string iniFile);
		[Obsolete("Use IniFile Classes instead.",true)]
		void WriteProfileString(string section, string key, string value, string iniFile);

		event CompoundStreamEventHandler StreamWrite;
		event CompoundStreamEventHandler StreamRead;
	}
}
