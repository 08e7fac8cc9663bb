using System.Collections.Generic;
using NORLETEC.Framework.NorletecXml.Models;
using NORLETEC.Framework.Forms.Sky;
using NORLETEC.Framework.SOA;


namespace NORLETEC.Framework.NorletecXml {
    internal interface INorletecXmlTranslator {
        NorletecXmlDocument Document { get; set; }
        IFormDefinitionFactory FormDefinitionFactory { get; set; }
        NorletecXmlTranslatorOptions Options { get; }
        /// <summary>
        /// Messages holds status messages, so read it after a ToNorletec or FromNorletec call.
        /// </summary>
        IEnumerable<StatusMessage> Messages { get; }
        /// <summary>
        /// ToNorletec reads XML into a Norletec report and FromNorletec goes the other way. The
        /// overloads without a second filename leave the output path to the implementation.
        /// </summary>
        NorletecXmlTranslatorResult ToNorletec(string norletecXmlFilename, NorletecXmlTranslatorOptions options);
        NorletecXmlTranslatorResult ToNorletec(string norletecXmlFilename, string norletecFilename, NorletecXmlTranslatorOptions options);
        NorletecXmlTranslatorResult FromNorletec(string norletecFilename, NorletecXmlTranslatorOptions options);
        NorletecXmlTranslatorResult FromNorletec(string norletecFilename, string norletecXmlFilename, NorletecXmlTranslatorOptions options);
    }

} // namespace NORLETEC.Framework.NorletecXml
