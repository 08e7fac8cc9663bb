/*
 * Contract that fetches one form definition by its id, or summary records for every form.
 */
using System.Collections.Generic;
using NORLETEC.Framework.Forms.Sky;

namespace NORLETEC.Framework.SOA
{
    internal interface IFormsServiceRestClient
    {
        FormDefinition GetFormDefinition(string formId);

        IEnumerable<FormInfoDto> GetAllFormInfoDtos();
    }
}
