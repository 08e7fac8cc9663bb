/*
 * Exposes the form names that a manifest lists, as an array.
 */
namespace NORLETEC.Framework.SOA
{
    internal interface IFormsManifest
    {
        string[] FormNames { get; }
    }
}
