/*
 * A tag name with flags and format, which ImageWriter casts to ushort when writing.
 */
using System.Diagnostics;

namespace NORLETEC.Framework.ReportUtils.Models
{
    [DebuggerDisplay("T: {TagName}")]
    internal class MappedTagInfo
    {
        public string TagName { get; set; }
        public uint Flags { get; set; }
        public uint Format { get; set; }
    }
}
