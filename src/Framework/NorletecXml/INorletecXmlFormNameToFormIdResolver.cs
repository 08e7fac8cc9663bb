using NORLETEC.Framework.NorletecXml.Models;

namespace NORLETEC.Framework.NorletecXml {
    /// <summary>
    /// Resolves a form name as it exists in the NorletecXml context to an Norletec Form Id.
    /// </summary>
    /// <remarks>
    /// Example:
    ///    NorletecXml:    Appraisal Update and/or Completion Report (FNMA 1004 / FHLMC 65)
    ///    Norletec Form Id:      FNMA_1004_04_REPORT
    /// </remarks>
    internal interface INorletecXmlFormNameToFormIdResolver {
        /// <summary>
        /// Both overloads give the Norletec form id for a form named in the XML; one takes the
        /// element, the other takes the name alone.
        /// </summary>
        string GetFormId(NorletecXmlFormElement formElement);
        string GetFormId(string xmlFormName);
    }

} // namespace NORLETEC.Framework.NorletecXml
