/*
 * Defines the exceptions the compound-file code throws: a file-system base that builds its message
 * with string.Format from a format and arguments and stores a uint code as HResult, and a
 * compound-file subclass that adds an HResult-only constructor and flags for testing three codes.
 */
using System;
using System.Runtime.Serialization;

namespace NORLETEC.Framework.FileSystem
{
    [Serializable]
    class FileSystemException : NORLETEC.Framework.NORLETECFrameworkException
    {
        public FileSystemException(SerializationInfo info, StreamingContext context) : base(info, context) { }
        public FileSystemException(uint hresult, string message, params object[] args): this(null, hresult, message, args) { }
        /// <summary>
        /// The code is cast to int, so values with the high bit set become negative, e.g.
        /// 0x80000001 becomes -2147483647.
        /// </summary>
        public FileSystemException(Exception inner, uint hresult, string message, params object[] args) : base(inner, string.Format(message, args)) { this.HResult = (int)hresult; }
    }

    [Serializable]
    class NORLETECCompoundFileException : FileSystemException
    {
        public NORLETECCompoundFileException(SerializationInfo info, StreamingContext context) : base(info, context) { }
        public NORLETECCompoundFileException(uint hresult) : base(null, hresult, string.Empty) { }
        public NORLETECCompoundFileException(uint hresult, string message, params object[] args) : this(null, hresult, message, args) { }
        public NORLETECCompoundFileException(Exception inner, uint hresult, string message, params object[] args) : base(inner, hresult, message, args) { }

        public bool IsInvalidCompoundStreamFormat
        {
            // Each flag compares HResult with one code cast to int the same way the constructors
            // store it.
            get { return this.HResult == (int)HResults.E_InvalidCompoundStreamFormat; }
        }

        public bool IsInvalidRapidFileObject
        {
            get { return this.HResult == (int)HResults.E_InvalidRapidFileObject; }
        }

        public bool IsInvalidFileHandle
        {
            get { return this.HResult == (int)HResults.E_InvalidFileHandle; }
        }
    }
}
