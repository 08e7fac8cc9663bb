/*
 * Holds the form names a caller walks through to fetch each form definition.
 */
using NORLETEC.Framework.SOA;

namespace NORLETEC.Framework.SOA
{
    internal class FormsManifest : IFormsManifest
    {
        public string[] FormNames { get; set; }
    }
}
