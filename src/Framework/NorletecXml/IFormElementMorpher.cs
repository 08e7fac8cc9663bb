/*
 * Declares a processor that handles a whole XML document or single form elements by form id, and
 * can be reset.
 */
using NORLETEC.Framework.NorletecXml.Models;

namespace  NORLETEC.Framework.NorletecXml {
    internal interface IFormElementMorpher {
        void Process(NorletecXmlDocument document);
        void Reset();
        void Handle(string formId, NorletecXmlFormElement formElement);
    }
} // namespace NORLETEC.Framework.NorletecXml
