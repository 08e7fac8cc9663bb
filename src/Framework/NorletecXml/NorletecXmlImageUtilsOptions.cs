namespace NORLETEC.Framework.NorletecXml
{
    /// <summary>
    /// Settings of the image page import.
    /// </summary>
    internal class NorletecXmlImageUtilsOptions
    {
        /// <summary>
        /// If set, the report is created anew; otherwise the existing report is opened.
        /// </summary>
        public bool OverwriteNorletecFile { get; set; }
        /// <summary>
        /// Image pages are imported only when this is set.
        /// </summary>
        public bool IncludeImages { get; set; }
    }
}
