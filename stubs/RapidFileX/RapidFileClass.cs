// Stand-in for the report-file library's RapidFile coclass (a COM component that is not available
// here), over OpenMcdf. A report is an OLE compound file: storages are folders, streams are files,
// and a tag is a stream holding a 16-byte header followed by its text. Files and streams are
// reached through int handles; 0 means failure. Paths may be absolute ("\A\B" or
// "\Root Entry\A\B"), relative to the handle's current folder, use "." and "..", and "/" or "\".
// Names over the compound file's 31 characters are kept: see StoredName.
namespace NORLETEC.RapidFileX.Interop
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Threading;
    using OpenMcdf;

    public class RapidFileClass
    {
        /// <summary>
        /// SetLicense accepts a text only while this is true. Only tests set it.
        /// </summary>
        internal static bool AcceptLicenseInTests;

        private const string RootEntry = "Root Entry";

        private const int MaxNameLength = 31;
        private const string LongNamesStream = "\u0001LongNames";

        // tag header layout, as NORLETECCompoundStream reads it
        private const int TagHeaderLength = 16;
        private const int FlagsOffset = 2;
        private const int FormatOffset = 4;
        private const int FontOffset = 6;
        private const int FlagsExOffset = 7;
        private const int FormatExOffset = 9;
        private const int LengthOffset = 14;

        private static int _lastHandle;

        private bool _licensed;
        private readonly Dictionary<int, OpenReport> _files = new Dictionary<int, OpenReport>();
        private readonly Dictionary<int, OpenStreamEntry> _streams = new Dictionary<int, OpenStreamEntry>();

        private sealed class OpenReport
        {
            public RootStorage Root;
            public List<string> Cwd = new List<string>();
            public List<string> Found = new List<string>();
            public int FoundIndex;
        }

        private sealed class OpenStreamEntry
        {
            public int FileHandle;
        }

        #region licence, open, close

        /// <summary>
        /// 1 when the licence text is accepted, 0 when refused.
        /// </summary>
        public int SetLicense(string licenseString)
        {
            _licensed = AcceptLicenseInTests;
            return _licensed ? 1 : 0;
        }

        /// <summary>
        /// Opens (or with CreateReadWrite creates anew) a compound report file. Returns a handle,
        /// or 0 when unlicensed, missing, not a compound file (the legacy "RAPID!" format included)
        /// or not openable.
        /// </summary>
        public int OpenFile(string fileName, tagRapidOpenModes mode, string password)
        {
            if (!_licensed || string.IsNullOrEmpty(fileName))
                return 0;
            RootStorage root;
            try
            {
                if (tagRapidOpenModes.CreateReadWrite == (mode & tagRapidOpenModes.CreateReadWrite))
                {
                    FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite);
                    root = RootStorage.Create(fs, OpenMcdf.Version.V3, StorageModeFlags.None);
                }
                else
                {
                    if (!IsCompoundFile(fileName))
                        return 0;
                    FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite);
                    root = RootStorage.Open(fs, StorageModeFlags.None);
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.Message);
                return 0;
            }
            int handle = Interlocked.Increment(ref _lastHandle);
            _files[handle] = new OpenReport { Root = root };
            return handle;
        }

        /// <summary>
        /// Writes out and releases the file. A handle of 0 or an unknown one is ignored (returns 0).
        /// </summary>
        public int CloseFile(int hFile)
        {
            OpenReport report;
            if (!_files.TryGetValue(hFile, out report))
                return 0;
            List<int> streams = new List<int>();
            foreach (KeyValuePair<int, OpenStreamEntry> pair in _streams)
            {
                if (pair.Value.FileHandle == hFile)
                    streams.Add(pair.Key);
            }
            foreach (int stream in streams)
                _streams.Remove(stream);
            _files.Remove(hFile);
            report.Root.Dispose();
            return 1;
        }

        internal static bool IsCompoundFile(string fileName)
        {
            byte[] signature = { 0xD0, 0xCF, 0x11, 0xE0, 0xA1, 0xB1, 0x1A, 0xE1 };
            try
            {
                using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    byte[] head = new byte[signature.Length];
                    if (fs.Read(head, 0, head.Length) != head.Length)
                        return false;
                    for (int i = 0; i < head.Length; i++)
                    {
                        if (head[i] != signature[i])
                            return false;
                    }
                    return true;
                }
            }
            catch (IOException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }

        #endregion

        #region folders

        /// <summary>
        /// The current folder as "\Root Entry" followed by "\NAME" per level; "" for an unknown handle.
        /// </summary>
        public string GetCWD(int hFile)
        {
            OpenReport report;
            if (!_files.TryGetValue(hFile, out report))
                return string.Empty;
            StringBuilder cwd = new StringBuilder("\\" + RootEntry);
            foreach (string name in report.Cwd)
                cwd.Append('\\').Append(name);
            return cwd.ToString();
        }

        /// <summary>
        /// 1 when the folder exists and is now current, else 0 (current folder unchanged).
        /// </summary>
        public int ChDir(int hFile, string path)
        {
            OpenReport report = Report(hFile);
            List<string> parts = Resolve(report, path);
            List<string> actual = new List<string>();
            if (null == WalkStorages(report.Root, parts, parts.Count, false, actual))
                return 0;
            report.Cwd = actual;
            return 1;
        }

        /// <summary>
        /// Creates the folder and any missing parents: 1 when created, 0 when it already exists.
        /// </summary>
        public int MkDir(int hFile, string path)
        {
            OpenReport report = Report(hFile);
            List<string> parts = Resolve(report, path);
            if (0 == parts.Count || null != WalkStorages(report.Root, parts, parts.Count, false, null))
                return 0;
            WalkStorages(report.Root, parts, parts.Count, true, null);
            return 1;
        }

        /// <summary>
        /// Removes the folder with everything below it: 1 when removed, 0 when missing.
        /// </summary>
        public int RmDir(int hFile, string path)
        {
            OpenReport report = Report(hFile);
            List<string> parts = Resolve(report, path);
            if (0 == parts.Count)
                return 0;
            Storage parent = WalkStorages(report.Root, parts, parts.Count - 1, false, null);
            Storage folder;
            if (null == parent || !parent.TryOpenStorage(StoredName(parts[parts.Count - 1]), out folder))
                return 0;
            parent.Delete(StoredName(parts[parts.Count - 1]));
            // a current folder inside the removed tree falls back to the removed folder's parent
            if (StartsWith(report.Cwd, parts))
                report.Cwd.RemoveRange(parts.Count - 1, report.Cwd.Count - parts.Count + 1);
            return 1;
        }

        public int DelDirectory(int hFile, string path)
        {
            return RmDir(hFile, path);
        }

        /// <summary>
        /// Removes a stream: 1 when removed, 0 when missing.
        /// </summary>
        public int DelFile(int hFile, string path)
        {
            OpenReport report = Report(hFile);
            List<string> parts = Resolve(report, path);
            Storage parent = ParentOfStream(report, parts, false);
            CfbStream stream;
            if (null == parent || !parent.TryOpenStream(StoredName(parts[parts.Count - 1]), out stream))
                return 0;
            stream.Dispose();
            parent.Delete(StoredName(parts[parts.Count - 1]));
            return 1;
        }

        /// <summary>
        /// Renames a stream or folder (a new name alone stays in the same folder, a path moves it).
        /// Compound files cannot rename, so the entry is copied and the old one deleted. 1 on
        /// success, 0 when the old entry is missing or the new name is taken.
        /// </summary>
        public int Rename(int hFile, string oldName, string newName)
        {
            OpenReport report = Report(hFile);
            List<string> from = Resolve(report, oldName);
            List<string> to;
            if (0 == from.Count)
                return 0;
            if (-1 == newName.Replace('/', '\\').IndexOf('\\'))
            {
                to = new List<string>(from);
                to[to.Count - 1] = newName;
            }
            else
            {
                to = Resolve(report, newName);
            }
            if (0 == to.Count)
                return 0;
            Storage fromParent = WalkStorages(report.Root, from, from.Count - 1, false, null);
            EntryInfo entry;
            if (null == fromParent || !fromParent.TryGetEntryInfo(StoredName(from[from.Count - 1]), out entry))
                return 0;
            Storage toParent = WalkStorages(report.Root, to, to.Count - 1, false, null);
            EntryInfo taken;
            if (null == toParent || toParent.TryGetEntryInfo(StoredName(to[to.Count - 1]), out taken))
                return 0;
            if (EntryType.Stream == entry.Type)
            {
                byte[] data;
                using (CfbStream source = fromParent.OpenStream(StoredName(from[from.Count - 1])))
                    data = ReadAll(source);
                using (CfbStream target = toParent.CreateStream(StoredName(to[to.Count - 1])))
                    target.Write(data, 0, data.Length);
            }
            else
            {
                if (StartsWith(to, from))
                    return 0;
                fromParent.OpenStorage(StoredName(from[from.Count - 1])).CopyTo(toParent.CreateStorage(StoredName(to[to.Count - 1])));
            }
            RememberName(toParent, to[to.Count - 1]);
            fromParent.Delete(StoredName(from[from.Count - 1]));
            return 1;
        }

        /// <summary>
        /// Lists the entries of a folder matching a pattern ("*" and "?", case-insensitive) as a
        /// snapshot that FindNext walks on. Flags: 1 folders, 2 streams (neither: both), 0x8000
        /// include sub-folders, whose results are paths relative to the searched folder. Returns
        /// the first name, or "" when there is none.
        /// </summary>
        public string FindFirst(int hFile, string pattern, int flags)
        {
            OpenReport report = Report(hFile);
            report.Found = new List<string>();
            report.FoundIndex = 0;
            pattern = pattern.Replace('/', '\\');
            int index = pattern.LastIndexOf('\\');
            string folderPath = (index <= 0) ? ((0 == index) ? "\\" : ".") : pattern.Substring(0, index);
            string namePattern = pattern.Substring(index + 1);
            if (0 == namePattern.Length || "*.*" == namePattern)
                namePattern = "*";
            List<string> parts = Resolve(report, folderPath);
            Storage folder = WalkStorages(report.Root, parts, parts.Count, false, null);
            if (null != folder)
            {
                bool folders = 0 != (flags & 0x1);
                bool streams = 0 != (flags & 0x2);
                if (!folders && !streams)
                    folders = streams = true;
                Regex match = new Regex("^" + Regex.Escape(namePattern).Replace("\\*", ".*").Replace("\\?", ".") + "$", RegexOptions.IgnoreCase);
                Collect(folder, string.Empty, match, folders, streams, 0 != (flags & 0x8000), report.Found);
            }
            return FindNext(hFile);
        }

        /// <summary>
        /// The next name of the last FindFirst, or "" at the end.
        /// </summary>
        public string FindNext(int hFile)
        {
            OpenReport report = Report(hFile);
            if (report.FoundIndex >= report.Found.Count)
                return string.Empty;
            return report.Found[report.FoundIndex++];
        }

        private static void Collect(Storage folder, string prefix, Regex match, bool folders, bool streams, bool recurse, List<string> found)
        {
            SortedDictionary<string, EntryInfo> entries = new SortedDictionary<string, EntryInfo>(StringComparer.OrdinalIgnoreCase);
            List<string> longNames = LongNames(folder);
            foreach (EntryInfo entry in folder.EnumerateEntries())
            {
                if (LongNamesStream != entry.Name)
                    entries[FullName(longNames, entry.Name)] = entry;
            }
            foreach (KeyValuePair<string, EntryInfo> entry in entries)
            {
                bool isFolder = EntryType.Storage == entry.Value.Type;
                if ((isFolder ? folders : streams) && match.IsMatch(entry.Key))
                    found.Add(prefix + entry.Key);
                if (isFolder && recurse)
                    Collect(folder.OpenStorage(entry.Value.Name), prefix + entry.Key + "\\", match, folders, streams, true, found);
            }
        }

        #endregion

        #region streams

        /// <summary>
        /// The length of a stream, or -1 when it is missing or the handle or path is bad.
        /// </summary>
        public int GetStreamLen(int hFile, string streamName)
        {
            try
            {
                OpenReport report = Report(hFile);
                List<string> parts = Resolve(report, streamName);
                Storage parent = ParentOfStream(report, parts, false);
                EntryInfo entry;
                if (null != parent && parent.TryGetEntryInfo(StoredName(parts[parts.Count - 1]), out entry) && EntryType.Stream == entry.Type)
                    return (int)entry.Length;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.Message);
            }
            return -1;
        }

        /// <summary>
        /// Reads the whole stream into data: returns its length, or 0 when missing (data untouched).
        /// </summary>
        public int ReadBinary(int hFile, string streamName, ref byte[] data)
        {
            byte[] content = ReadStreamBytes(Report(hFile), streamName);
            if (null == content)
                return 0;
            if (null == data || data.Length != content.Length)
                data = content;
            else
                Array.Copy(content, data, content.Length);
            return content.Length;
        }

        /// <summary>
        /// Writes data as the whole stream, replacing it, and creates missing parent folders.
        /// Returns the number of bytes written.
        /// </summary>
        public int WriteBinary(int hFile, string streamName, ref byte[] data)
        {
            if (null == data)
                return 0;
            WriteStreamBytes(Report(hFile), streamName, data);
            return data.Length;
        }

        /// <summary>
        /// Copies a disk file into a stream; returns the number of bytes.
        /// </summary>
        public int InsertStream(int hFile, string fileName, string streamName)
        {
            byte[] data = File.ReadAllBytes(fileName);
            return WriteBinary(hFile, streamName, ref data);
        }

        /// <summary>
        /// Copies a stream out to a disk file; returns the number of bytes, or -1 when missing.
        /// </summary>
        public int ExtractStream(int hFile, string streamName, string fileName)
        {
            byte[] data = ReadStreamBytes(Report(hFile), streamName);
            if (null == data)
                return -1;
            File.WriteAllBytes(fileName, data);
            return data.Length;
        }

        /// <summary>
        /// Opens a stream by path and gives a stream handle, or 0 when missing. With
        /// CreateReadWrite in mode a missing stream is created empty.
        /// </summary>
        public int OpenStream(int hFile, string path, int mode)
        {
            OpenReport report = Report(hFile);
            if (null == ReadStreamBytes(report, path))
            {
                if (0 == (mode & (int)tagRapidOpenModes.CreateReadWrite))
                    return 0;
                WriteStreamBytes(report, path, new byte[0]);
            }
            int handle = Interlocked.Increment(ref _lastHandle);
            _streams[handle] = new OpenStreamEntry { FileHandle = hFile };
            return handle;
        }

        public int CloseStream(int hStream)
        {
            return _streams.Remove(hStream) ? 1 : 0;
        }

        #endregion

        #region tags

        /// <summary>
        /// The text of a tag (the bytes after its 16-byte header), or "" when missing.
        /// </summary>
        public string ReadTag(int hFile, string tagPath)
        {
            byte[] data = ReadStreamBytes(Report(hFile), tagPath);
            if (null == data || data.Length <= TagHeaderLength)
                return string.Empty;
            return Encoding.Default.GetString(data, TagHeaderLength, data.Length - TagHeaderLength);
        }

        /// <summary>
        /// Writes the text of a tag. An existing tag keeps its header; a new one gets a zeroed header.
        /// </summary>
        public int WriteTag(int hFile, string tagPath, string tagData)
        {
            OpenReport report = Report(hFile);
            WriteStreamBytes(report, tagPath, BuildTag(ExistingHeader(report, tagPath), tagData));
            return 1;
        }

        /// <summary>
        /// Writes the text of a tag with its flags, format, font index and the high words of flags
        /// and format in the header.
        /// </summary>
        public int WriteTagEx(int hFile, string tagPath, short flags, short format, byte font, short flagsEx, short formatEx, string tagData)
        {
            OpenReport report = Report(hFile);
            byte[] header = ExistingHeader(report, tagPath);
            BitConverter.GetBytes(flags).CopyTo(header, FlagsOffset);
            BitConverter.GetBytes(format).CopyTo(header, FormatOffset);
            header[FontOffset] = font;
            BitConverter.GetBytes(flagsEx).CopyTo(header, FlagsExOffset);
            BitConverter.GetBytes(formatEx).CopyTo(header, FormatExOffset);
            WriteStreamBytes(report, tagPath, BuildTag(header, tagData));
            return 1;
        }

        /// <summary>
        /// Removes a tag's stream; a missing tag is not an error. 1 when removed, 0 when missing.
        /// </summary>
        public int DeleteTag(int hFile, string tagPath)
        {
            return DelFile(hFile, tagPath);
        }

        private byte[] ExistingHeader(OpenReport report, string tagPath)
        {
            byte[] header = new byte[TagHeaderLength];
            byte[] data = ReadStreamBytes(report, tagPath);
            if (null != data && data.Length >= TagHeaderLength)
                Array.Copy(data, header, TagHeaderLength);
            return header;
        }

        private static byte[] BuildTag(byte[] header, string tagData)
        {
            byte[] text = Encoding.Default.GetBytes(tagData ?? string.Empty);
            BitConverter.GetBytes((ushort)text.Length).CopyTo(header, LengthOffset);
            byte[] tag = new byte[TagHeaderLength + text.Length];
            header.CopyTo(tag, 0);
            text.CopyTo(tag, TagHeaderLength);
            return tag;
        }

        #endregion

        #region ini streams

        /// <summary>
        /// Reads "key=value" from "[section]" of an ini-style stream, or the default.
        /// </summary>
        public string GetProfileString(int hFile, string section, string key, string defaultValue, string iniFile)
        {
            List<string> lines = ReadLines(Report(hFile), iniFile);
            int keyLine = FindKey(lines, section, key);
            if (-1 == keyLine)
                return defaultValue;
            string line = lines[keyLine];
            return line.Substring(line.IndexOf('=') + 1);
        }

        /// <summary>
        /// Sets "key=value" in "[section]" of an ini-style stream, adding section or key as needed.
        /// The stream is written at once.
        /// </summary>
        public int WriteProfileString(int hFile, string section, string key, string value, string iniFile)
        {
            OpenReport report = Report(hFile);
            List<string> lines = ReadLines(report, iniFile);
            int keyLine = FindKey(lines, section, key);
            if (-1 != keyLine)
            {
                lines[keyLine] = key + "=" + value;
            }
            else
            {
                int sectionLine = lines.FindIndex(l => string.Equals(l.Trim(), "[" + section + "]", StringComparison.OrdinalIgnoreCase));
                if (-1 == sectionLine)
                {
                    lines.Add("[" + section + "]");
                    sectionLine = lines.Count - 1;
                }
                int end = sectionLine + 1;
                while (end < lines.Count && !lines[end].TrimStart().StartsWith("["))
                    end++;
                lines.Insert(end, key + "=" + value);
            }
            WriteStreamBytes(report, iniFile, Encoding.Default.GetBytes(string.Join("\r\n", lines.ToArray()) + "\r\n"));
            return 1;
        }

        /// <summary>
        /// Profile strings are written as they are set, so this only flushes the file.
        /// </summary>
        public int FlushInis(int hFile)
        {
            Report(hFile).Root.Flush(false);
            return 1;
        }

        private List<string> ReadLines(OpenReport report, string iniFile)
        {
            List<string> lines = new List<string>();
            byte[] data = ReadStreamBytes(report, iniFile);
            if (null != data)
            {
                foreach (string line in Encoding.Default.GetString(data).Split('\n'))
                {
                    if (0 != line.TrimEnd('\r').Length)
                        lines.Add(line.TrimEnd('\r'));
                }
            }
            return lines;
        }

        private static int FindKey(List<string> lines, string section, string key)
        {
            bool inSection = false;
            for (int i = 0; i < lines.Count; i++)
            {
                string line = lines[i].Trim();
                if (line.StartsWith("["))
                {
                    inSection = string.Equals(line, "[" + section + "]", StringComparison.OrdinalIgnoreCase);
                }
                else if (inSection)
                {
                    int eq = line.IndexOf('=');
                    if (-1 != eq && string.Equals(line.Substring(0, eq).Trim(), key, StringComparison.OrdinalIgnoreCase))
                        return i;
                }
            }
            return -1;
        }

        #endregion

        #region paths and storage access

        private OpenReport Report(int hFile)
        {
            OpenReport report;
            if (!_files.TryGetValue(hFile, out report))
                throw new ArgumentException(string.Format("Invalid report file handle {0}.", hFile));
            return report;
        }

        /// <summary>
        /// Turns a path into the folder names from the root: absolute ("\A", "\Root Entry\A"),
        /// relative to the current folder, with "." and ".." and either separator.
        /// </summary>
        private static List<string> Resolve(OpenReport report, string path)
        {
            path = path.Replace('/', '\\');
            bool absolute = path.StartsWith("\\");
            List<string> parts = absolute ? new List<string>() : new List<string>(report.Cwd);
            bool first = true;
            foreach (string segment in path.Split('\\'))
            {
                if (0 == segment.Length || "." == segment)
                    continue;
                if (".." == segment)
                {
                    if (0 != parts.Count)
                        parts.RemoveAt(parts.Count - 1);
                }
                else if (!(first && absolute && string.Equals(segment, RootEntry, StringComparison.OrdinalIgnoreCase)))
                {
                    parts.Add(segment);
                }
                first = false;
            }
            return parts;
        }

        /// <summary>
        /// Opens the storage named by the first count parts, creating missing ones when asked.
        /// Returns null when one is missing. actualNames, when given, gets the names as stored.
        /// </summary>
        private static Storage WalkStorages(RootStorage root, List<string> parts, int count, bool create, List<string> actualNames)
        {
            Storage storage = root;
            for (int i = 0; i < count; i++)
            {
                Storage child;
                if (!storage.TryOpenStorage(StoredName(parts[i]), out child))
                {
                    if (!create)
                        return null;
                    RememberName(storage, parts[i]);
                    child = storage.CreateStorage(StoredName(parts[i]));
                }
                if (null != actualNames)
                    actualNames.Add(FullName(LongNames(storage), child.EntryInfo.Name));
                storage = child;
            }
            return storage;
        }

        private static Storage ParentOfStream(OpenReport report, List<string> parts, bool create)
        {
            if (0 == parts.Count)
                return null;
            return WalkStorages(report.Root, parts, parts.Count - 1, create, null);
        }

        private static bool StartsWith(List<string> path, List<string> prefix)
        {
            if (path.Count < prefix.Count)
                return false;
            for (int i = 0; i < prefix.Count; i++)
            {
                if (!string.Equals(path[i], prefix[i], StringComparison.OrdinalIgnoreCase))
                    return false;
            }
            return true;
        }

        private static byte[] ReadStreamBytes(OpenReport report, string path)
        {
            List<string> parts = Resolve(report, path);
            Storage parent = ParentOfStream(report, parts, false);
            CfbStream stream;
            if (null == parent || !parent.TryOpenStream(StoredName(parts[parts.Count - 1]), out stream))
                return null;
            using (stream)
                return ReadAll(stream);
        }

        private static void WriteStreamBytes(OpenReport report, string path, byte[] data)
        {
            List<string> parts = Resolve(report, path);
            Storage parent = ParentOfStream(report, parts, true);
            if (null == parent)
                throw new ArgumentException(string.Format("Invalid stream name \"{0}\".", path));
            CfbStream stream;
            if (parent.TryOpenStream(StoredName(parts[parts.Count - 1]), out stream))
            {
                stream.SetLength(0);
            }
            else
            {
                RememberName(parent, parts[parts.Count - 1]);
                stream = parent.CreateStream(StoredName(parts[parts.Count - 1]));
            }
            using (stream)
                stream.Write(data, 0, data.Length);
        }

        /// <summary>
        /// The name an entry is stored under. A name over the compound file's 31 characters is
        /// stored as its first 22, "~" and eight hex digits of a hash of the whole name (case is
        /// ignored, as in entry names); its folder lists the whole name in LongNamesStream.
        /// </summary>
        private static string StoredName(string name)
        {
            if (name.Length <= MaxNameLength)
                return name;
            uint hash = 2166136261;
            foreach (char c in name.ToUpperInvariant())
                hash = (hash ^ c) * 16777619;
            return name.Substring(0, MaxNameLength - 9) + "~" + hash.ToString("X8");
        }

        /// <summary>
        /// The whole name of a stored entry, given its folder's long names.
        /// </summary>
        private static string FullName(List<string> longNames, string storedName)
        {
            foreach (string name in longNames)
            {
                if (string.Equals(StoredName(name), storedName, StringComparison.OrdinalIgnoreCase))
                    return name;
            }
            return storedName;
        }

        private static List<string> LongNames(Storage folder)
        {
            CfbStream stream;
            if (!folder.TryOpenStream(LongNamesStream, out stream))
                return new List<string>();
            using (stream)
                return new List<string>(Encoding.UTF8.GetString(ReadAll(stream)).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries));
        }

        /// <summary>
        /// Adds a long name to its folder's list when an entry is created under it.
        /// </summary>
        private static void RememberName(Storage folder, string name)
        {
            if (name.Length <= MaxNameLength)
                return;
            List<string> names = LongNames(folder);
            if (names.Exists(n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase)))
                return;
            names.Add(name);
            byte[] data = Encoding.UTF8.GetBytes(string.Join("\n", names.ToArray()));
            CfbStream stream;
            if (!folder.TryOpenStream(LongNamesStream, out stream))
                stream = folder.CreateStream(LongNamesStream);
            using (stream)
            {
                stream.SetLength(0);
                stream.Write(data, 0, data.Length);
            }
        }

        private static byte[] ReadAll(Stream stream)
        {
            byte[] data = new byte[stream.Length];
            int read = 0;
            while (read < data.Length)
            {
                int n = stream.Read(data, read, data.Length - read);
                if (0 == n)
                    break;
                read += n;
            }
            return data;
        }

        #endregion
    }
}
