/*
 * Gives managed callers a checked, exception-based surface over a RapidFileX compound file. One
 * licensed RapidFileClass object is created in the constructor, and OpenFile stores the integer
 * handle that later calls pass back to it. Most members that use the file first reject a missing
 * library object or a zero handle, then validate arguments and forward to the library, several
 * turning its 1-for-success results into bools. The current folder lives inside the library and is
 * shared by ChDir, GetElements and HasFolder, while CWD and FindFirst translate between paths
 * rooted at "\\" and the library's "\\Root Entry" prefix. IniFile objects handed out by GetIniFile
 * are cached and saved on Close, which Dispose and the finalizer also run, and static helpers
 * check file headers or defragment without an open handle.
 */
using System;
using System.IO;
using System.Collections.Generic;

using NORLETEC.Framework;
using NORLETEC.Framework.Utilities;
using NORLETEC.RapidFileX.Interop;

namespace NORLETEC.Framework.FileSystem
{
    /// <summary>
    /// Wraps one RapidFileClass instance and at most one open file handle. A handle of 0 means no
    /// file is open, and every member that touches the file checks this first and throws
    /// NORLETECCompoundFileException.
    /// </summary>
    public class CompoundFile : LicensedObject, ICompoundFile, IDisposable
    {
        //
        // constants
        //
        protected const string StreamWriteEventHandlerKey = "StreamWrite";
        protected const string StreamReadEventHandlerKey = "StreamRead";

        /// <summary>
        /// Prefix that CWD strips from library paths and FindFirst prepends to absolute search
        /// paths, so callers see "\\" as the root; it is 11 characters long, which the Substring
        /// arithmetic in CWD relies on.
        /// </summary>
        protected const string RootEntryPath = "\\Root Entry";
        /// <summary>
        /// Default search pattern for the name-listing overloads, matching every entry.
        /// </summary>
        protected const string AllSearchPattern = "*";

        /// <summary>
        /// Passed to SetLicense on both the instance RapidFileClass and the shared
        /// SupportMethodsClass.
        /// </summary>
        private const string RapidFileXLicense = "<RAPIDFILEX_LICENSE_TEXT>";

        //
        // static data
        //
        static SupportMethodsClass _SupportMethods = null;

        //
        // instance data
        //
        private RapidFileClass _RapidFileClass = null;
        /// <summary>
        /// Path given to the last successful OpenFile; Close resets it to empty.
        /// </summary>
        string _Filename = string.Empty;
        /// <summary>
        /// Library handle for the open file; 0 means closed, and IsOpen and the guards in the
        /// members below test this value.
        /// </summary>
        private int _FileHandle = 0;
        /// <summary>
        /// Cache of IniFile objects keyed case-insensitively by path; it stays null if licensing
        /// fails in the constructor.
        /// </summary>
        private Dictionary<string, IniFile> _IniDict = null;

        //
        // construction/destruction
        //
        public CompoundFile()
        {
            // A zero result from SetLicense is turned into an exception before the INI cache is
            // created, so a refused licence leaves _IniDict null.
            try
            {
                _RapidFileClass = new RapidFileClass();
                if (_RapidFileClass.SetLicense(RapidFileXLicense) == 0)
                    throw new NORLETECCompoundFileException(HResults.E_RapidFileXLicense, "Unable to license RapidFile object.");
                _IniDict = new Dictionary<string, IniFile>(StringComparer.CurrentCultureIgnoreCase);
            }
            catch (LicenseException le)
            {
                // The catch blocks only trace and rethrow with "throw;", so the stack trace is
                // kept. NORLETECCompoundFileException derives from FileSystemException, so the
                // licensing failure above is traced by the second block.
                System.Diagnostics.Trace.WriteLine(le);
                throw;
            }
            catch (FileSystemException fse)
            {
                System.Diagnostics.Trace.WriteLine(fse);
                throw;
            }
        }

        /// <summary>
        /// Opens filename read-write; any open failure propagates out of the constructor.
        /// </summary>
        public CompoundFile(string filename)
            : this(filename, LegacyOpenFlags.OpenReadWrite)
        {
        }

        public CompoundFile(string filename, LegacyOpenFlags mode)
            : this()
        {
            // Runs after the parameterless constructor, so the library object is already licensed
            // when the open is attempted.
            OpenFile(filename, mode);
        }

        ~CompoundFile()
        {
            // Only Close runs here, which ends the library handle if the object was never
            // disposed.
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            // Close has already run, so the finalizer is suppressed to avoid closing a second
            // time.
            GC.SuppressFinalize(this);
        }

        public virtual void Dispose(bool disposing)
        {
            // The disposing flag is not consulted; both the Dispose and finalizer paths do the
            // same Close.
            Close();
        }

        public bool IsOpen
        {
            // True exactly when OpenFile succeeded and Close has not run since.
            get { return 0 != _FileHandle; }
        }

        public string Filename
        {
            get { return _Filename; }
        }

        //
        // ICompoundFIle implementation
        //

        #region ICompoundFile Members

        public RapidFileClass RapidFileClass
        {
            get { return _RapidFileClass; }
        }

        public int FileHandle
        {
            get { return _FileHandle; }
        }

        public string CWD 
        {
            get 
            {
                if (null == RapidFileClass)
                {
                    throw new NORLETECCompoundFileException(HResults.E_InvalidRapidFileObject);
                }
                if (0 == FileHandle)
                {
                    throw new NORLETECCompoundFileException(HResults.E_InvalidFileHandle);
                }
                // Library paths come back under "\\Root Entry" and are mapped to caller form:
                // "\\Root Entry\\A\\B" has length 15 > 11, so Substring(12) gives "A\\B" and the
                // result is "\\A\\B", while "\\Root Entry" alone becomes "\\".
                string cwd = RapidFileClass.GetCWD(FileHandle);
                if (cwd.StartsWith(CompoundFile.RootEntryPath))
                {
                    if (cwd.Length > CompoundFile.RootEntryPath.Length)
                        cwd = String.Format("\\{0}", cwd.Substring(CompoundFile.RootEntryPath.Length + 1));
                    else
                        cwd = "\\";
                }
                if (0 == cwd.Length) // something wrong with root entry?
                    cwd = "\\";
                return cwd; 
            }
        }

        /// <summary>
        /// Holds both events' delegates under the two constant keys; add, remove and fire all look
        /// up the same key strings.
        /// </summary>
        protected System.ComponentModel.EventHandlerList _EventHandlerList = new System.ComponentModel.EventHandlerList();

        public event CompoundStreamEventHandler StreamWrite
        {
            add { _EventHandlerList.AddHandler(StreamWriteEventHandlerKey, value); }
            remove { _EventHandlerList.RemoveHandler(StreamWriteEventHandlerKey, value); }
        }

        public event CompoundStreamEventHandler StreamRead
        {
            add { _EventHandlerList.AddHandler(StreamReadEventHandlerKey, value); }
            remove { _EventHandlerList.RemoveHandler(StreamReadEventHandlerKey, value); }
        }


        /// <summary>
        /// Called by WriteStream after the library write, with the stream name; nothing happens
        /// when no handler is attached.
        /// </summary>
        protected void FireStreamWriteEvent(string streamName)
        {
            CompoundStreamEventHandler eh = _EventHandlerList[StreamWriteEventHandlerKey] as CompoundStreamEventHandler;
            if (eh != null)
                eh(this, new CompoundStreamEventArgs(streamName));
        }

        /// <summary>
        /// Called by ReadStream only when bytes were actually read.
        /// </summary>
        protected void FireStreamReadEvent(string streamName)
        {
            CompoundStreamEventHandler eh = _EventHandlerList[StreamReadEventHandlerKey] as CompoundStreamEventHandler;
            if (eh != null)
                eh(this, new CompoundStreamEventArgs(streamName));
        }

        /// <summary>
        /// Closes any file already open, saving dirty INI objects, before opening the new one, so a
        /// failed open leaves the object closed. The mode enum is cast numerically to the library's
        /// open-mode type.
        /// </summary>
        public virtual void OpenFile(string filename, LegacyOpenFlags mode)
        {
            if (null == RapidFileClass)
            {
                throw new NORLETECCompoundFileException(HResults.E_InvalidRapidFileObject);
            }
            if (string.IsNullOrEmpty(filename))
            {
                throw new ArgumentException();
            }
            this.Close();
            this._FileHandle = RapidFileClass.OpenFile(filename, (tagRapidOpenModes)mode, string.Empty);
            if (0 == _FileHandle)
            {
                // Filename is recorded only after a nonzero handle comes back.
                throw new NORLETECCompoundFileException(HResults.E_ErrorOpeningFile, "Unable to open Rapid file \"{0}\".", filename);
            }
            this._Filename = filename;
        }

        /// <summary>
        /// Marked obsolete as an error, so no caller can compile against these Open overloads; they
        /// end in OpenFile and return true or throw.
        /// </summary>
        [Obsolete("Use OpenFile instead", true)]
        public virtual bool Open(string filename)
        {
            return this.Open(filename, LegacyOpenFlags.OpenReadWrite);
        }

        [Obsolete("Use OpenFile instead", true)]
        public virtual bool Open(string filename, LegacyOpenFlags mode)
        {
            return this.Open(filename, mode, string.Empty);
        }

        [Obsolete("Use OpenFile instead", true)]
        public virtual bool Open(string filename, LegacyOpenFlags mode, string licenseString)
        {
            // licenseString is not used; licensing happens in the constructor.
            this.OpenFile(filename, mode);
            return true;
        }

        public virtual void Close()
        {
            // _IniDict is null when the constructor failed (licence refused); the finalizer still runs Close.
            if (_RapidFileClass != null && _IniDict != null)
            {
                // Each cached IniFile was created with a reference to this object; dirty ones are
                // saved before the library file is closed, then the cache is cleared so a later
                // OpenFile starts with none.
                foreach (IniFile ini in _IniDict.Values)
                {
                    if (ini.Dirty)
                        ini.Save();
                }
                _IniDict.Clear();

                // Handle and filename are reset after CloseFile, which makes IsOpen false and
                // causes the guards in other members to throw.
                _RapidFileClass.CloseFile(this._FileHandle);
                this._FileHandle = 0;
                this._Filename = string.Empty;
            }
        }

        /// <summary>
        /// Returns the library's length value unchanged; ReadStream treats zero or less as no data.
        /// </summary>
        public int GetStreamLength(string streamName)
        {
            if (null == RapidFileClass)
            {
                throw new NORLETECCompoundFileException(HResults.E_InvalidRapidFileObject);
            }
            if (0 == FileHandle)
            {
                throw new NORLETECCompoundFileException(HResults.E_InvalidFileHandle);
            }
            if (string.IsNullOrEmpty(streamName))
            {
                throw new ArgumentException();
            }
            return RapidFileClass.GetStreamLen(this._FileHandle, streamName);
        }

        /// <summary>
        /// Checks that the source file exists on disk before the library copies it into streamName;
        /// the library's return value is passed back as is.
        /// </summary>
        public int InsertStream(string filename, string streamName)
        {
            if (null == RapidFileClass)
            {
                throw new NORLETECCompoundFileException(HResults.E_InvalidRapidFileObject);
            }
            if (0 == FileHandle)
            {
                throw new NORLETECCompoundFileException(HResults.E_InvalidFileHandle);
            }
            if (string.IsNullOrEmpty(streamName))
            {
                throw new ArgumentException();
            }
            if (string.IsNullOrEmpty(filename))
            {
                throw new ArgumentException();
            }
            if (!File.Exists(filename))
            {
                throw new FileNotFoundException();
            }
            return RapidFileClass.InsertStream(_FileHandle, filename, streamName);
        }

        /// <summary>
        /// Copies streamName out to filename; unlike InsertStream there is no check on the disk
        /// path.
        /// </summary>
        public int ExtractStream(string streamName, string filename)
        {
            if (null == RapidFileClass)
            {
                throw new NORLETECCompoundFileException(HResults.E_InvalidRapidFileObject);
            }
            if (0 == FileHandle)
            {
                throw new NORLETECCompoundFileException(HResults.E_InvalidFileHandle);
            }
            if (string.IsNullOrEmpty(streamName))
            {
                throw new ArgumentException();
            }
            if (string.IsNullOrEmpty(filename))
            {
                throw new ArgumentException();
            }
            return RapidFileClass.ExtractStream(_FileHandle, streamName, filename);
        }

        /// <summary>
        /// Sizes a buffer from GetStreamLen and fills it with ReadBinary. When the length is zero
        /// or less nothing is read, no read event fires, and the returned stream holds null data; a
        /// stream object is returned in both cases.
        /// </summary>
        public ICompoundStream ReadStream(string streamName)
        {
            if (null == RapidFileClass)
            {
                throw new NORLETECCompoundFileException(HResults.E_InvalidRapidFileObject);
            }
            if (0 == FileHandle)
            {
                throw new NORLETECCompoundFileException(HResults.E_InvalidFileHandle);
            }
            if (string.IsNullOrEmpty(streamName))
            {
                throw new ArgumentException();
            }
            int streamLen = RapidFileClass.GetStreamLen(this._FileHandle, streamName);
            byte[] rawdata = null;
            if (streamLen > 0)
            {
                rawdata = new byte[streamLen];
                RapidFileClass.ReadBinary(this._FileHandle, streamName, ref rawdata);
                FireStreamReadEvent(streamName);
            }
            return new NORLETECCompoundStream(streamName, rawdata);
        }

        public int WriteStream(ICompoundStream stream)
        {
            if (null == RapidFileClass)
            {
                throw new NORLETECCompoundFileException(HResults.E_InvalidRapidFileObject);
            }
            if (0 == FileHandle)
            {
                throw new NORLETECCompoundFileException(HResults.E_InvalidFileHandle);
            }
            if (stream == null)
            {
                throw new ArgumentNullException();
            }
            if (string.IsNullOrEmpty(stream.Name))
            {
                throw new ArgumentException();
            }
            if (null == stream.RawData)
            {
                throw new ArgumentException(string.Format("stream contains null rawdata for stream name '{0}'", stream.Name));
            }
            byte[] rawdata = stream.RawData;
            // The array is copied to a local because the library call takes it by ref.
            int rv = RapidFileClass.WriteBinary(this.FileHandle, stream.Name, ref rawdata);
            // The write event fires whatever value WriteBinary returned.
            FireStreamWriteEvent(stream.Name);
            return rv;
        }

        /// <summary>
        /// The Stream and Storage overloads differ only in the element kind; omitted arguments
        /// default to "*" and no sub-storages.
        /// </summary>
        public string[] GetStreamNames(string folder)
        {
            return this.GetElements(folder, Elements.Stream, CompoundFile.AllSearchPattern, false);
        }

        public string[] GetStreamNames(string folder, string searchPattern)
        {
            return this.GetElements(folder, Elements.Stream, searchPattern, false);
        }

        public string[] GetStreamNames(string folder, string searchPattern, bool includeSubStorages)
        {
            return this.GetElements(folder, Elements.Stream, searchPattern, includeSubStorages);
        }

        public string[] GetStorageNames(string folder)
        {
            return this.GetElements(folder, Elements.Storage, CompoundFile.AllSearchPattern, false);
        }

        public string[] GetStorageNames(string folder, string searchPattern)
        {
            return this.GetElements(folder, Elements.Storage, searchPattern, false);
        }

        public string[] GetStorageNames(string folder, string searchPattern, bool includeSubStorages)
        {
            return this.GetElements(folder, Elements.Storage, searchPattern, includeSubStorages);
        }
        /// <summary>
        /// Changes into folder and collects matches from FindFirst/FindNext until an empty name
        /// comes back; if ChDir fails an empty array is returned. The current folder is left at
        /// folder afterwards, which later relative calls see.
        /// </summary>
        public string[] GetElements(string folder, Elements elementType, string searchPattern, bool includeSubStorages)
        {
            if (null == RapidFileClass)
            {
                throw new NORLETECCompoundFileException(HResults.E_InvalidRapidFileObject);
            }
            if (0 == FileHandle)
            {
                throw new NORLETECCompoundFileException(HResults.E_InvalidFileHandle);
            }
            if (null == folder)
            {
                throw new ArgumentNullException(folder);
            }
            if (null == searchPattern)
            {
                throw new ArgumentNullException(searchPattern);
            }

            // Sorted case-insensitively, so names come back in that order; Add throws if the
            // library reports two names that compare equal under this comparer.
            SortedList<string, object> streamNames = new SortedList<string, object>(StringComparer.CurrentCultureIgnoreCase);
            if (ChDir(folder))
            {
                FindFirstFlags ffFlags = FindFirstFlags.None;
                // Only one kind is searched: if elementType carries the File bit, the Directory
                // bit is not considered.
                if ((int)FindFirstFlags.File == ((int)elementType & (int)FindFirstFlags.File))
                {
                    ffFlags |= FindFirstFlags.File;
                }
                else if ((int)FindFirstFlags.Directory == ((int)elementType & (int)FindFirstFlags.Directory))
                {
                    ffFlags |= FindFirstFlags.Directory;
                }
                if (includeSubStorages)
                {
                    ffFlags |= FindFirstFlags.IncludeSubFolders;
                }
                for (string stream = FindFirst(searchPattern, ffFlags); !string.IsNullOrEmpty(stream); stream = FindNext())
                {
                    streamNames.Add(stream, null);
                }
            }
            // An empty list yields a zero-length array, not null.
            string[] names = new string[streamNames.Count];
            streamNames.Keys.CopyTo(names, 0);
            return names;
        }

        /// <summary>
        /// Starts a library search whose state is kept per handle and continued by FindNext.
        /// </summary>
        public string FindFirst(string searchPath, FindFirstFlags options)
        {
            if (null == RapidFileClass)
            {
                throw new NORLETECCompoundFileException(HResults.E_InvalidRapidFileObject);
            }
            if (0 == FileHandle)
            {
                throw new NORLETECCompoundFileException(HResults.E_InvalidFileHandle);
            }
            if (string.IsNullOrEmpty(searchPath))
            {
                throw new ArgumentException();
            }

            // For example "\\A\\*" becomes "\\Root Entry\\A\\*"; relative patterns and ones
            // already starting with the prefix pass unchanged.
            if(('\\' == searchPath[0]) && (0 != searchPath.IndexOf(CompoundFile.RootEntryPath)))
            {
                // bring absolute path spec's back into root entry context
                searchPath = CompoundFile.RootEntryPath + searchPath;
            }

            return RapidFileClass.FindFirst(FileHandle, searchPath, (int)options);
        }

        /// <summary>
        /// An empty result means no match; the string is returned through pathOut either way.
        /// </summary>
        public bool FindFirst(string searchPath, FindFirstFlags options, out string pathOut)
        {
            pathOut = this.FindFirst(searchPath, options);
            return 0 != pathOut.Length;
        }

        /// <summary>
        /// Continues the search begun by FindFirst on the same handle; an empty string ends it.
        /// </summary>
        public string FindNext()
        {
            if (null == RapidFileClass)
            {
                throw new NORLETECCompoundFileException(HResults.E_InvalidRapidFileObject);
            }
            if (0 == FileHandle)
            {
                throw new NORLETECCompoundFileException(HResults.E_InvalidFileHandle);
            }
            return RapidFileClass.FindNext(FileHandle);
        }

        public bool FindNext(out string pathOut)
        {
            pathOut = this.FindNext();
            return 0 != pathOut.Length;
        }

        /// <summary>
        /// Reports whether a folder exists by searching for its last name with the Directory flag,
        /// changing into its parent first when a path is given.
        /// </summary>
        public bool HasFolder(string folder)
        {
            if (null == RapidFileClass)
            {
                throw new NORLETECCompoundFileException(HResults.E_InvalidRapidFileObject);
            }
            if (0 == FileHandle)
            {
                throw new NORLETECCompoundFileException(HResults.E_InvalidFileHandle);
            }
            if (string.IsNullOrEmpty(folder))
            {
                throw new ArgumentException();
            }

            string cwd = string.Empty;
            try
            {
                // Example: "\\A\\B\\C" is split into the path "\\A\\B" and the name "C". A name with
                // no backslash is looked up in the current folder, with no folder change.
                int index = folder.LastIndexOf('\\');
                if (-1 != index)
                {
                    // A backslash at index 0 means the parent is the root, so "\\C" searches for
                    // "C" in "\\".
                    string path = (0 == index) ? "\\" : folder.Substring(0, index);
                    folder = folder.Substring(index + 1);
                    // The current folder is saved before the ChDir so the finally block can
                    // restore it; CWD never returns an empty string, so restoration happens
                    // whenever a path was split off.
                    cwd = this.CWD;
                    RapidFileClass.ChDir(FileHandle, path);
                }
                return 0 != RapidFileClass.FindFirst(FileHandle, folder, (int)FindFirstFlags.Directory).Length;
            }
            finally
            {
                // Runs even when the search throws, so the caller's current folder is unchanged on
                // exit.
                if (0 != cwd.Length)
                {
                    RapidFileClass.ChDir(FileHandle, cwd);
                }
            }
        }

        /// <summary>
        /// The library reports success as 1 and any other value becomes false; RmDir, MkDir,
        /// Rename, DelFile and DelDirectory map results the same way.
        /// </summary>
        public bool ChDir(string path)
        {
            if (null == RapidFileClass)
            {
                throw new NORLETECCompoundFileException(HResults.E_InvalidRapidFileObject);
            }
            if (0 == FileHandle)
            {
                throw new NORLETECCompoundFileException(HResults.E_InvalidFileHandle);
            }
            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentException();
            }
            return 1 == RapidFileClass.ChDir(FileHandle, path);
        }

        public bool RmDir(string path)
        {
            if (null == RapidFileClass)
            {
                throw new NORLETECCompoundFileException(HResults.E_InvalidRapidFileObject);
            }
            if (0 == FileHandle)
            {
                throw new NORLETECCompoundFileException(HResults.E_InvalidFileHandle);
            }
            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentException();
            }
            return 1 == RapidFileClass.RmDir(FileHandle, path);
        }

        public bool MkDir(string path)
        {
            if (null == RapidFileClass)
            {
                throw new NORLETECCompoundFileException(HResults.E_InvalidRapidFileObject);
            }
            if (0 == FileHandle)
            {
                throw new NORLETECCompoundFileException(HResults.E_InvalidFileHandle);
            }
            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentException();
            }
            return 1 == RapidFileClass.MkDir(FileHandle, path);
        }

        public void DeleteTag(string path)
        {
            if (null == RapidFileClass)
            {
                throw new NORLETECCompoundFileException(HResults.E_InvalidRapidFileObject);
            }
            if (0 == FileHandle)
            {
                throw new NORLETECCompoundFileException(HResults.E_InvalidFileHandle);
            }
            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentException();
            }
            // The library's result is not returned, so no failure is reported from here.
            RapidFileClass.DeleteTag(FileHandle, path);
        }

        public bool Rename(string oldName, string newName)
        {
            if (null == RapidFileClass)
            {
                throw new NORLETECCompoundFileException(HResults.E_InvalidRapidFileObject);
            }
            if (0 == FileHandle)
            {
                throw new NORLETECCompoundFileException(HResults.E_InvalidFileHandle);
            }
            if (string.IsNullOrEmpty(oldName))
            {
                throw new ArgumentException();
            }
            if (string.IsNullOrEmpty(newName))
            {
                throw new ArgumentException();
            }
            return 1 == RapidFileClass.Rename(FileHandle, oldName, newName);
        }

        public bool DelFile(string path)
        {
            if (null == RapidFileClass)
            {
                throw new NORLETECCompoundFileException(HResults.E_InvalidRapidFileObject);
            }
            if (0 == FileHandle)
            {
                throw new NORLETECCompoundFileException(HResults.E_InvalidFileHandle);
            }
            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentException();
            }
            return 1 == RapidFileClass.DelFile(FileHandle, path);
        }

        public bool DelDirectory(string path)
        {
            if (null == RapidFileClass)
            {
                throw new NORLETECCompoundFileException(HResults.E_InvalidRapidFileObject);
            }
            if (0 == FileHandle)
            {
                throw new NORLETECCompoundFileException(HResults.E_InvalidFileHandle);
            }
            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentException();
            }
            return 1 == RapidFileClass.DelDirectory(FileHandle, path);
        }

        /// <summary>
        /// Returns null when the stream length is zero or less, since ReadStream then builds a
        /// stream without data.
        /// </summary>
        public byte[] ReadAllBytes(string path)
        {
            byte[] rawdata = null;
            ICompoundStream stream = ReadStream(path);
            if (stream != null)
                rawdata = stream.RawData;
            return rawdata;
        }

        /// <summary>
        /// Wraps the bytes in a new stream and writes it; null bytes make WriteStream throw, and
        /// its return value is dropped.
        /// </summary>
        public void WriteAllBytes(string path, byte[] bytes)
        {
            ICompoundStream stream = new NORLETECCompoundStream(path, bytes);
            WriteStream(stream);
        }

        /// <summary>
        /// The path must start with a backslash. One IniFile per path is kept, so names that differ
        /// only in case get the same object, which Close saves if dirty; no open file is required
        /// here.
        /// </summary>
        public IniFile GetIniFile(string iniFilename)
        {
            if (string.IsNullOrEmpty(iniFilename))
                throw new ArgumentException();

            if('\\' != iniFilename[0])
                throw new ArgumentException();

            IniFile ini = null;
            if (_IniDict.ContainsKey(iniFilename))
            {
                ini = _IniDict[iniFilename];
            }
            else
            {
                ini = new IniFile(this, iniFilename);
                _IniDict[iniFilename] = ini;
            }
            return ini;
        }

        protected bool IniDictHasFile(string iniFilename)
        {
            return _IniDict.ContainsKey(iniFilename);
        }

        /// <summary>
        /// The cast throws InvalidCastException for an IIniFile that is not an IniFile; an existing
        /// entry for the name is replaced.
        /// </summary>
        protected void AddToIniDict(string iniFilename, IIniFile iniFile)
        {
            _IniDict[iniFilename] = (IniFile)iniFile;
        }

        protected IniFile GetIniInDict(string iniFilename)
        {
            // Throws KeyNotFoundException when the name is not cached; IniDictHasFile can check
            // first.
            return _IniDict[iniFilename];
        }

        /// <summary>
        /// These profile members are obsolete as errors and only forward to the library's INI calls
        /// after the usual guards.
        /// </summary>
        [Obsolete("Use IniFile Classes instead.", true)]
        public void FlushInis()
        {
            if (null == RapidFileClass)
            {
                throw new NORLETECCompoundFileException(HResults.E_InvalidRapidFileObject);
            }
            if (0 == FileHandle)
            {
                throw new NORLETECCompoundFileException(HResults.E_InvalidFileHandle);
            }
            RapidFileClass.FlushInis(FileHandle);
        }

        [Obsolete("Use IniFile Classes instead.", true)]
        public string GetProfileString(string section, string key, string defaultValue, string iniFile)
        {
            if (null == RapidFileClass)
            {
                throw new NORLETECCompoundFileException(HResults.E_InvalidRapidFileObject);
            }
            if (0 == FileHandle)
            {
                throw new NORLETECCompoundFileException(HResults.E_InvalidFileHandle);
            }
            if (string.IsNullOrEmpty(section))
            {
                throw new ArgumentException();
            }
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentException();
            }
            // An empty default is allowed; only null is rejected.
            if (null == defaultValue)
            {
                throw new ArgumentNullException();
            }
            if (string.IsNullOrEmpty(iniFile))
            {
                throw new ArgumentException();
            }
            return RapidFileClass.GetProfileString(FileHandle, section, key, defaultValue, iniFile);
        }

        [Obsolete("Use IniFile Classes instead.", true)]
        public void WriteProfileString(string section, string key, string value, string iniFile)
        {
            if (null == RapidFileClass)
            {
                throw new NORLETECCompoundFileException(HResults.E_InvalidRapidFileObject);
            }
            if (0 == FileHandle)
            {
                throw new NORLETECCompoundFileException(HResults.E_InvalidFileHandle);
            }
            if (string.IsNullOrEmpty(section))
            {
                throw new ArgumentException();
            }
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentException();
            }
            // Unlike the default in GetProfileString, an empty value is rejected.
            if (string.IsNullOrEmpty(value))
            {
                throw new ArgumentException();
            }
            if(string.IsNullOrEmpty(iniFile))
            {
                throw new ArgumentException();
            }
            RapidFileClass.WriteProfileString(FileHandle, section, key, value, iniFile);
        }
        #endregion

        //
        // static methods
        //
        public static bool DefragFile(string filename)
        {
            //
            // create a static method object (doesn't require an open file)
            //
            if (null == _SupportMethods)
            {
                // Created and licensed on first use and kept for later calls, so no open file is
                // needed.
                _SupportMethods = new SupportMethodsClass();
                _SupportMethods.SetLicense(RapidFileXLicense);
            }
            // Any nonzero library result counts as success.
            return 0 != _SupportMethods.DefragFile(filename);
        }

        /// <summary>
        /// Reads the first six bytes and compares their text under Encoding.Default with "RAPID!".
        /// A shorter file yields a shorter string and false; any exception, such as a missing file,
        /// is written to debug output and also gives false.
        /// </summary>
        public static bool IsFileLegacyRapid(string filename)
        {
            try
            {
                using (FileStream fs = new FileStream(SecurityUtilities.SanitizeFileOrDirectoryName(filename), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    using (BinaryReader br = new BinaryReader(fs))
                    {
                        string rapidId = System.Text.Encoding.Default.GetString(br.ReadBytes(6));
                        return ("RAPID!" == rapidId);
                    }
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(ex.Message);
                return false;
            }
        }

        public static bool IsFileCompoundRapid(string filename)
        {
            try
            {
                using (FileStream fs = new FileStream(SecurityUtilities.SanitizeFileOrDirectoryName(filename), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    using (BinaryReader br = new BinaryReader(fs))
                    {
                        // A file shorter than eight bytes gives a shorter array, the indexing
                        // throws, and the catch returns false.
                        byte[] cfRapidId = br.ReadBytes(8);
                        // True only when all eight header bytes equal these fixed values.
                        return (0xD0 == cfRapidId[0]) &&
                            (0xCF == cfRapidId[1]) &&
                            (0x11 == cfRapidId[2]) &&
                            (0xE0 == cfRapidId[3]) &&
                            (0xA1 == cfRapidId[4]) &&
                            (0xB1 == cfRapidId[5]) &&
                            (0x1A == cfRapidId[6]) &&
                            (0xE1 == cfRapidId[7]);
                    }
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(ex.Message);
                return false;
            }
        }

        public static bool IsFileAnyRapid(string filename)
        {
            // Opens the file up to twice; the second check runs only when the first returns false.
            return CompoundFile.IsFileLegacyRapid(filename) || CompoundFile.IsFileCompoundRapid(filename);
        }

        /// <summary>
        /// Makes the same "RAPID!" check as IsFileLegacyRapid but reads into a zeroed buffer with
        /// Read; bytes a short file does not fill stay zero and cannot match.
        /// </summary>
        public static bool ShouldBeLegacyRapid(string filename)
        {
            bool shouldBeLegacy = false;
            try
            {
                byte[] buffer = new byte[10];
                using (FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    using (BinaryReader br = new BinaryReader(fs))
                    {
                        br.Read(buffer, 0, 6);
                        string id = System.Text.Encoding.Default.GetString(buffer, 0, 6);
                        shouldBeLegacy = ("RAPID!" == id);
                    }
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(ex.Message);
            }
            return shouldBeLegacy;
        }

    }
}
