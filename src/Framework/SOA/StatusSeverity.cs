/*
 * Status severity levels; Info is another name for Information and has the same value.
 */
namespace NORLETEC.Framework.SOA
{
    internal enum StatusSeverity
    {
        Error,
        Warning,
        Information,
        Info = Information
    }
}
