namespace NORLETEC.Framework.ReportUtils
{
    using NORLETEC.Framework.FileSystem;

    /// <summary>
    /// Represents displayed and printed document items for Review Master summary
    /// </summary>
    /// <remarks>
    /// This class is a Document Item wrapper for Review Master summary, it follows the same 
    /// design as the ViewableDocumentItem because it has some behaviors in common,
    /// unfortunately we could not inherit from ViewableDocumentItem because it is a sealed class.
    /// </remarks>
    internal class ReviewMasterResultsDocumentItem : DocumentItem, IReviewMasterResultsDocumentItem
    {
        #region Public Methods and Operators

        /// <summary>
        /// Name/Moniker of the Document Item, it represents the name of the sheet displayed in the tab, in this case will be Review Master Summary name
        /// </summary>
        public override string Name { get; protected set; }

        /// <summary>
        /// Type of the Document Item, it represents the Review Master Summary page
        /// </summary>
        public override DocumentItemTypes Type
        {
            get
            {
                // Every instance reports the same type whatever entry it wraps, so this page can
                // be told apart from other document items by type alone.
                return DocumentItemTypes.ReviewMasterResults;
            }
        }

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// ReviewMasterResultsDocumentItem constructor called from the DocumentBuilder only in case of Review Master summary, page 
        /// If the document does not have Review Master summary available the DocumentBuilder will not call this method.
        /// </summary>
        /// <param name="parent">Indicates the parent document</param>
        /// <param name="pakEntry">Indicates the pakEntry element from the FileSystem that this Document Item represents. Must not be null.</param>
        public ReviewMasterResultsDocumentItem(INorletecDocument parent, IPakEntry pakEntry)
            : base(parent, pakEntry, 0)
        { 
        }

        /// <summary>
        /// ReviewMasterResultsDocumentItem Constructor with replicated index that will be used only in Command Line Merge and calculations.
        /// </summary>
        /// <param name="parent">Indicates the parent document</param>
        /// <param name="pakEntry">Indicates the pakEntry element from the FileSystem that this Document Item represents. Must not be null.</param>
        /// <param name="replicatedIndex">Indicates the index of the replicated document item that will be used only in CommandLine Merge when there are more than
        /// one ViewableDocumentItem's per document</param>
        public ReviewMasterResultsDocumentItem(INorletecDocument parent, IPakEntry pakEntry, int replicatedIndex)
            : base(parent, pakEntry, replicatedIndex)
        {
            // The tab name comes from the wrapped entry's Moniker and is set after the base
            // constructor has run. A null pakEntry throws a NullReferenceException here. Only this
            // constructor assigns Name; the two-argument constructor leaves it to whatever the
            // base class does.
            this.Name = pakEntry.Moniker;
        }
        #endregion
    }
}
