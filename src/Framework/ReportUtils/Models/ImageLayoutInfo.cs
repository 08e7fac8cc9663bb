/*
 * Describes a form's image slots; ImageWriter reads IsReplicatable to choose the pack entry by
 * layout position.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NORLETEC.Framework.ReportUtils.Models
{
    [KnownType(typeof(ImageSlotInfo))]
    internal class ImageLayoutInfo
    {
        public string FormId { get; set; }
        public string CommandLine { get; set; }
        public bool IsReplicatable { get; set; }
        public List<ImageSlotInfo> ImageSlots { get; set; }
    }
}
