/*
 * Declares two pack operations, each taking an XML filename and a Norletec filename.
 */
namespace NORLETEC.Framework.NorletecXml {

    internal interface INorletecXmlUtils {
        void AddPackElement(string norletecXmlFilename, string norletecFilename);
        void MergePacks(string norletecXmlFilename, string norletecFilename);
    }
}
