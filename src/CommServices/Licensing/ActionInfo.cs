using System;

namespace NORLETEC.CommServices.Licensing {

    /// <summary>
    /// One tracked report: when it was first and last acted on, how often, and under which vendor
    /// file id and original file name.
    /// </summary>
    internal class ActionInfo {
        public Guid NorletecFileId { get; set; }
        public string VendorFileId { get; set; }
        public DateTime InitialDate { get; set; }
        public DateTime LastDate { get; set; }
        public string LastDescription { get; set; }
        public int ActionCount { get; set; }
        public string OriginalFilename { get; set; }
    }
} // namespace NORLETEC.CommServices.Licensing
