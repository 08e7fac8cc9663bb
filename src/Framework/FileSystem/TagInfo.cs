/*
 * Groups the data found for one tag and derives the tag's kind from the flag bits of its data
 * stream; each Is property is false when DataStream is null or not a tag.
 */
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
            get { return null != DataStream && DataStream.IsTag && ((int)FieldFlags.Image == (DataStream.Flags & (int)FieldFlags.Image)); }
        }

        public bool IsDrawingRedirector
        {
            get { return null != DataStream && DataStream.IsTag && ((int)FieldFlags.Drawing == (DataStream.Flags & (int)FieldFlags.Drawing)); }
        }

        public bool IsMapRedirector
        {
            get { return null != DataStream && DataStream.IsTag && ((int)FieldFlags.Map == (DataStream.Flags & (int)FieldFlags.Map)); }
        }

        public bool IsSignature
        {
            // The redirector checks each test one bit, but this one requires Flags to equal
            // Signature exactly, so a signature flag combined with any other bit returns false.
            get { return null != DataStream && DataStream.IsTag && ((int)FieldFlags.Signature == DataStream.Flags); }
        }

        #endregion Interface
    }
}
