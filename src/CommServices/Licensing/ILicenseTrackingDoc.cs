/*
 * Declares a counted store of action records that can be added to, searched by Guid alone or with
 * a vendor id, listed, deleted, and purged by days since the last action.
 */
using System;
using System.Collections.Generic;

namespace NORLETEC.CommServices.Licensing {

    internal interface ILicenseTrackingDoc {
        int ActionInfoCount { get; }
        void Add(ActionInfo info);
        ActionInfo Find(Guid norletecFileId);
        ActionInfo Find(Guid norletecFileId, string vendorFileId);
        void Purge(int daysSinceLastAction);
        IEnumerable<ActionInfo> GetAll();
        void Delete(Guid norletecFileId);
    }
} // namespace NORLETEC.CommServices.Licensing
