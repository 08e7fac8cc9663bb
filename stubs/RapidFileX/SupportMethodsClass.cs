// Stand-in for the report-file library's SupportMethods coclass (a COM component that is not
// available here), over OpenMcdf: file-level helpers that need no open handle.
namespace NORLETEC.RapidFileX.Interop
{
    using System.IO;
    using OpenMcdf;

    public class SupportMethodsClass
    {
        private bool _licensed;

        /// <summary>
        /// Same licence rule as RapidFileClass.SetLicense: 1 when accepted, 0 when refused.
        /// </summary>
        public int SetLicense(string licenseString)
        {
            _licensed = RapidFileClass.AcceptLicenseInTests;
            return _licensed ? 1 : 0;
        }

        /// <summary>
        /// Rewrites a closed compound file with its storages and streams laid out anew, dropping
        /// the space of deleted entries. 1 on success, 0 when unlicensed or not a compound file.
        /// </summary>
        public int DefragFile(string filename)
        {
            if (!_licensed || !RapidFileClass.IsCompoundFile(filename))
                return 0;
            using (MemoryStream packed = new MemoryStream())
            {
                using (RootStorage source = RootStorage.OpenRead(filename, StorageModeFlags.None))
                using (RootStorage target = RootStorage.Create(packed, Version.V3, StorageModeFlags.LeaveOpen))
                {
                    source.CopyTo(target);
                }
                File.WriteAllBytes(filename, packed.ToArray());
            }
            return 1;
        }
    }
}
