using System.Diagnostics.CodeAnalysis;

namespace NORLETEC.Framework.FileSystem
{
    internal class TagInfo : ITagInfo
    {
        #region Interface

        public TagInfo()
        {
            RedirectedData = null; 
            RMResultList = null;
            DataStream = null;
            AddendumData = null;
        }

        public ICompoundStream DataStream { get; set; }
        public IAddendumData AddendumData { get; set; }
        public IRMResultList RMResultList { get; set; }
        public IRedirectedData RedirectedData { get; set; }

        public bool IsImageRedirector
        {
            // Redirector kinds are flag bits that must be set on a tag stream. A null stream
            // always yields false.
            get { return null != DataStream && DataStream.IsTag && (0x1000 == (DataStream.Flags & 0x1000)); }
        }

        public bool IsDrawingRedirector
        {
            get { return null != DataStream && DataStream.IsTag && (0x4000 == (DataStream.Flags & 0x4000)); }
        }

        public bool IsMapRedirector
        {
            get { return null != DataStream && DataStream.IsTag && (0x8000 == (DataStream.Flags & 0x8000)); }
        }

        public bool IsSignature
        {
            // Unlike the redirector checks, this needs Flags to equal 0x2000 exactly, so any other
            // set bit makes it false.
            get { return null != DataStream && DataStream.IsTag && (0x2000 == DataStream.Flags); }
        }

        #endregion Interface
    }
}
