/*
 * Builds IReportFile instances as ReportFile objects, after checking that a file name was given.
 */
using System;
using NORLETEC.Framework.FileSystem;

namespace NORLETEC.Framework.FileSystem
{
    internal class ReportFileFactory : IReportFileFactory
    {
        public IReportFile Create(string reportFileName) {
            // Uses LegacyOpenFlags.CreateReadWrite when the caller gives no flag.
            return Create(reportFileName, LegacyOpenFlags.CreateReadWrite);
        }

        public IReportFile Create(string reportFileName, LegacyOpenFlags openFlag) {
            // An empty name is rejected with the same ArgumentNullException as a null one.
            if (string.IsNullOrEmpty(reportFileName)) {
                throw new ArgumentNullException("reportFileName");
            }
            return new ReportFile(reportFileName, openFlag);
        }
    }
}
