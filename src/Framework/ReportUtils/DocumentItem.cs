using NORLETEC.Framework.Forms.Sky;
using NORLETEC.Framework.FileSystem;

namespace NORLETEC.Framework.ReportUtils
{
    internal enum DocumentItemTypes
    {
        Form,
        MissingForm,
        Attachment,
        ReviewMasterResults
    }

    /// <summary>
    /// One entry of a document: a pack entry seen as a form, a missing form, an attachment or the
    /// review results.
    /// </summary>
    internal interface IDocumentItem
    {
        string Name { get; }
        IPakEntry PakEntry { get; }
        DocumentItemTypes Type { get; }
    }

    internal interface IFormDocumentItem : IDocumentItem
    {
        FormDefinition FormDef { get; }
    }

    internal interface IMissingFormDocumentItem : IDocumentItem
    {
        string Reason { get; }
    }

    internal interface IAttachmentDocumentItem : IDocumentItem
    {
    }

    internal interface IReviewMasterResultsDocumentItem : IDocumentItem
    {
    }

    internal abstract class DocumentItem : IDocumentItem
    {
        protected DocumentItem(INorletecDocument parent, IPakEntry pakEntry, int replicatedIndex)
        {
            PakEntry = pakEntry;
        }

        public IPakEntry PakEntry { get; private set; }

        public virtual string Name { get; protected set; }

        public abstract DocumentItemTypes Type { get; }
    }

    /// <summary>
    /// Base of the items that stand for a pack entry; named after the entry's moniker.
    /// </summary>
    internal abstract class BaseFormDocumentItem : DocumentItem
    {
        protected BaseFormDocumentItem(INorletecDocument parent, IPakEntry pakEntry, int replicatedIndex)
            : base(parent, pakEntry, replicatedIndex)
        {
            Name = pakEntry.Moniker;
        }
    }

    /// <summary>
    /// Pack entry whose form definition was found.
    /// </summary>
    internal class FormDocumentItem : BaseFormDocumentItem, IFormDocumentItem
    {
        public FormDocumentItem(INorletecDocument parent, IPakEntry pakEntry, int replicatedIndex, FormDefinition formDef)
            : base(parent, pakEntry, replicatedIndex)
        {
            FormDef = formDef;
        }

        public override DocumentItemTypes Type
        {
            get { return DocumentItemTypes.Form; }
        }

        public FormDefinition FormDef { get; private set; }
    }
}
