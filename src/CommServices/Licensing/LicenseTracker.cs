/*
 * Keeps per-file action records in a document that is loaded from a provider at construction and
 * written back through that provider on disposal or finalization. Add starts a record at count 1,
 * and Update then raises the count and refreshes the record's fields. Once the count would reach
 * ActionCountThreshold, Update deletes the record instead. Members other than HasDoc dereference
 * Doc, so they should be called only while HasDoc is true.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace NORLETEC.CommServices.Licensing
{
    class LicenseTracker : ILicenseTracker, IDisposable
    {
        private ILicenseTrackingDoc Doc
        {
            get;
            set;
        }

        private ILicenseTrackingDocProvider DocProvider
        {
            get;
            set;
        }

        public LicenseTracker(ILicenseTrackingDocProvider docProvider)
        {
            DocProvider = docProvider;
            // The document is loaded once here, and all later changes stay in memory until Dispose
            // saves them.
            Doc = DocProvider.Load();
            ActionCountThreshold = ActionCountThresholdDefault;
        }

        ~LicenseTracker()
        {
            // Call our helper method.
            Dispose(false);
        }

        public void Dispose()
        {
            // Call our helper method.
            Dispose(true);

            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // DocProvider is cleared right after saving, so a second Dispose, or the finalizer
            // running later, does not save again.
            if (DocProvider != null)
            {
                DocProvider.Save(Doc);
            }
            DocProvider = null;
            Doc = null;
        }

        private const int ActionCountThresholdDefault = 12;
        public int ActionCountThreshold
        {
            get;
            set;
        }

        #region ILicenseTracker Members

        public bool HasDoc
        {
            // This becomes false after Dispose because Doc is set to null there.
            get { return null == Doc ? false : true; }
        }

        public bool HasAction(System.Guid norletecFileId)
        {
            return null == Doc.Find(norletecFileId) ? false : true;
        }

        public ActionInfo Get(System.Guid norletecFileId)
        {
            ActionInfo actionInfo = Doc.Find(norletecFileId);
            return actionInfo;
        }

        public ActionInfo Get(System.Guid norletecFileId, string vendorFileId)
        {
            ActionInfo actionInfo = Doc.Find(norletecFileId, vendorFileId);
            return actionInfo;
        }

        public void Add(System.Guid norletecFileId, string vendorFileId, string description, string originalFilename)
        {
            ActionInfo actionInfoToAdd = new ActionInfo
            {
                InitialDate = DateTime.Now,
                LastDate = DateTime.Now,
                NorletecFileId = norletecFileId,
                VendorFileId = vendorFileId,
                LastDescription = description,
                ActionCount = 1,
                OriginalFilename = new System.IO.FileInfo(originalFilename).Name
            };
            Doc.Add(actionInfoToAdd);
        }

        public void Update(System.Guid norletecFileId, string vendorFileId, string description)
        {
            ActionInfo actionInfo = Doc.Find(norletecFileId);
            // With the default threshold of 12, a record counts 1 through 11, and the next Update
            // deletes it instead of making the count 12.
            if (actionInfo.ActionCount == ActionCountThreshold - 1)
            {
                Doc.Delete(norletecFileId);
                return;
            }
            actionInfo.LastDate = DateTime.Now;
            actionInfo.LastDescription = description;
            actionInfo.VendorFileId = vendorFileId;
            actionInfo.ActionCount++;
        }

        public IEnumerable<ActionInfo> GetAllActionInfos()
        {
            return Doc.GetAll();
        }

        #endregion
    }
}
