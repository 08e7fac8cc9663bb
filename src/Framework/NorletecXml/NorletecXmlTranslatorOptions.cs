/*
 * Import switches that NorletecXmlTranslator reads: recreate the report file, keep existing
 * values, and add extra comps, photo or supplemental pages.
 */
namespace NORLETEC.Framework.NorletecXml
{
    internal class NorletecXmlTranslatorOptions
    {
        public bool OverwriteNorletecFile { get; set; }
        public bool XmlImportUniqueItemsOnly { get; set; }
        public bool XmlImportAddAddtionalCompsForm { get; set; }
        public bool XmlImportExtraPhotosAreAdded { get; set; }
        public bool XmlImportExtraSupplementalFormsAreAdded { get; set; }
    }
}
