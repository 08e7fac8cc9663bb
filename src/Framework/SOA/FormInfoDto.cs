/*
 * Carries a form name with its definition info, one per entry of the forms service list.
 */
using NORLETEC.Framework.Forms.Sky;
using NORLETEC.Framework.SOA;

namespace NORLETEC.Framework.SOA
{
    public class FormInfoDto
    {
        public string FormName { get; set; }
        public FormDefinitionInfo Info { get; set; }
    }
}
