// Stand-in for the report-file library's open modes (its COM type library is not available here),
// over OpenMcdf. LegacyOpenFlags in NORLETEC.Framework.FileSystem shares these values.
namespace NORLETEC.RapidFileX.Interop
{
    using System;

    [Flags]
    public enum tagRapidOpenModes
    {
        OpenReadWrite = 0x1,
        CreateReadWrite = 0x2,
        CreateAsRPD = 0x10
    }
}
