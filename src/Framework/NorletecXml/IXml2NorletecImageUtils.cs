using System.Collections.Generic;
using NORLETEC.Framework.NorletecXml.Models;
using NORLETEC.Framework.Forms.Sky;
using NORLETEC.Framework.SOA;

namespace NORLETEC.Framework.NorletecXml {
    internal interface IXml2NorletecImageUtils {
        IFormDefinitionFactory FormDefinitionFactory { get; set; }
        NorletecXmlImageUtilsOptions Options { get; }
        IEnumerable<StatusMessage> Messages { get; }
        /// <summary>
        /// Options and Messages refer to the last ToNorletec call.
        /// </summary>
        NorletecXmlTranslatorResult ToNorletec(string xmlFilename, string norletecFilename, NorletecXmlImageUtilsOptions options);
    }
} // namespace NORLETEC.Framework.NorletecXml
