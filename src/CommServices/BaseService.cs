/*
 * Abstract base for services that expose a vendor name and log their registration and
 * unregistration. The parameterless constructor supplies a default Logger, and ConfigureLogging
 * later swaps in a configured one.
 */
using System;
using System.Runtime.InteropServices;

using DevComponents.DotNetBar;

namespace NORLETEC.CommServices
{
    [ComVisible(false)]
    [Guid("A5751300-D7CD-46a8-856F-8FD7289F9FF6")]
    public abstract class BaseService : IBaseService
    {
        protected BaseService() : this(new Logger())
        {}

        protected BaseService(ILogger logger)
        {
            Logger  = logger;
        }

        #region IBaseService Members

        public abstract string VendorName { get; }

        public virtual void OnRegister()
        {
            Logger.InfoFormat("BaseService OnRegister for '{0}'", VendorName);
        }

        public virtual void OnUnRegister()
        {
            Logger.InfoFormat("BaseService OnUnRegister for '{0}'", VendorName);
        }

        #endregion


        protected ILogger Logger { get; private set; }

        public void ConfigureLogging(string logFolder, string applicationName, bool logActivity, bool logFiles)
        {
            // Replaces the logger outright, so entries logged before this call went to the
            // previous instance and derived classes see the new one from here on.
            Logger = new Logger(logFolder, applicationName, logActivity, logFiles);
        }

    }
}
