/*
 * Two document item kinds built on BaseFormDocumentItem, each passing its parent, pack entry and
 * replicated index straight to the base and reporting its kind through Type. The missing-form item
 * also keeps a reason string; the attachment item adds nothing else.
 */
using NORLETEC.Framework.FileSystem;

namespace NORLETEC.Framework.ReportUtils
{
    internal class MissingFormDocumentItem : BaseFormDocumentItem, IMissingFormDocumentItem
    {
        #region [ Constructors ]
        public MissingFormDocumentItem(INorletecDocument parent, IPakEntry pakEntry, int replicatedIndex, string reason)
            : base(parent, pakEntry, replicatedIndex)
        {
            Reason = reason;
        }
        #endregion
        #region [ Properties ]
        public override DocumentItemTypes Type
        {
            get { return DocumentItemTypes.MissingForm; }
        }

        /// <summary>
        /// Set once by the constructor exactly as passed, null included, and read-only from
        /// outside.
        /// </summary>
        public string Reason { get; private set; }

        #endregion
    }

    internal class AttachmentDocumentItem : BaseFormDocumentItem, IAttachmentDocumentItem
    {
        #region [ Constructors ]
        public AttachmentDocumentItem(INorletecDocument parent, IPakEntry pakEntry, int replicatedIndex)
            : base(parent, pakEntry, replicatedIndex)
        {
        }
        #endregion

        #region [ Properties ]
        public override DocumentItemTypes Type
        {
            get { return DocumentItemTypes.Attachment; }
        }
        #endregion
    }
}
