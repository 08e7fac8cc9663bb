namespace NORLETEC.RapidFileX.Interop
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// The coclass interface of LegacyMethodsClass: the name that callers create.
    /// </summary>
    [ComImport, Guid("B190D93C-8619-4EC8-B879-D39AE1C5A06C"), CoClass(typeof(LegacyMethodsClass))]
    internal interface LegacyMethods : ILegacyMethods
    {
    }
}
