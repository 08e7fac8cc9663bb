/*
 * Declares a service contract with register and unregister hooks and a logging setup call that
 * takes a folder, an application name and two switches.
 */
using System;
using System.Runtime.InteropServices;

namespace NORLETEC.CommServices {
    [Guid("0759BBF9-15C7-47db-895D-414E16A017AC")]
    [ComVisible(false)]
    internal interface IBaseService {
        void OnRegister();
        void OnUnRegister();
        void ConfigureLogging(string logFolder, string applicationName, bool logActivity, bool logFiles);
    }
}
