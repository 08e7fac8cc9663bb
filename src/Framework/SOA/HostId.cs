namespace NORLETEC.Framework.SOA
{
    /// <summary> MISMOTranslator is currently set to '16384' </summary>
    internal static class HostId
    {
        /// <summary>
        /// Each id is a single multiple of 0x1000. ParPdfPrinter sits above the 0x2000 to 0x6000
        /// block.
        /// </summary>
        public static readonly uint ParPdfPrinter = 65536;//0x00010000

        public static readonly uint Transaction = 8192;//0x00002000

        public static readonly uint NorletecXml = 12288;//0x00003000

        public static readonly uint MismoTranslator = 16384;//0x00004000

        public static readonly uint ReviewMaster = 20480;//0x00005000

        public static readonly uint Delivery = 24576;//0x00006000
    }
}
