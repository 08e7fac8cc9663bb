/*
 * Declares a disposable tracker of actions keyed by a Guid file id, optionally paired with a
 * vendor file id, with a settable action count threshold and calls to check, get, add, update and
 * list them.
 */
using System;
using System.Collections.Generic;

namespace NORLETEC.CommServices.Licensing {

    internal interface ILicenseTracker : IDisposable {
        bool HasDoc { get; }
        int ActionCountThreshold { get; set; }
        bool HasAction(Guid norletecFileId);
        ActionInfo Get(Guid norletecFileId);
        ActionInfo Get(Guid norletecFileId, string vendorFileId);
        void Add(Guid norletecFileId, string vendorFileId, string description, string originalFilename);
        void Update(Guid norletecFileId, string vendorFileId, string description);
        IEnumerable<ActionInfo> GetAllActionInfos();
    }
} // namespace NORLETEC.CommServices.Licensing
