using System;

namespace NORLETEC.Framework.ModelMapping {
    /// <summary>
    /// None is the default value, zero.
    /// </summary>
    enum OverwriteDataOption {
        None,
        Prompt,
        Overwrite,
        Leave
    }

    /// <summary>Defines the mapping precedence for mapping a ClientModel 
    /// property to a SubjectTagMap.</summary>
    internal interface IDataElementBuilder {
        /// <summary>
        /// Builder methods return a builder so calls can be chained.
        /// </summary>
        IDataElementBuilder Named(string name);

        IDataElementBuilder HasDescription(string description);

        IDataElementBuilder IsReadonly();

        IDataElementBuilder IsReadonly(bool value);

        /// <summary>
        /// The tag is named here and then tied to a subject, sales, listing, rental or land data
        /// kind.
        /// </summary>
        IAccessesTagBuilder Accesses(string tagname);

        IDataElementMapBuilder EndProperty();
    }

    /// <summary>Supports the definition of a new IDataElementDescription.</summary>
    internal interface IAccessesTagBuilder {
        IDataElementBuilder ForSubject();

        IDataElementBuilder ForSales();

        IDataElementBuilder ForListing();

        IDataElementBuilder ForRental();

        IDataElementBuilder ForLand();

        /// <summary>
        /// canAccess limits when the mapping applies.
        /// </summary>
        IAccessesTagBuilder OnCondition(Func<DataAccessArgs, bool> canAccess);
    }

    /// <summary>Supports the registering of a new IDataElementDescription.</summary>
    internal interface IDataElementMapBuilder {
        IDataElementBuilder StartProperty(string name);

        /// <summary>
        /// Finished ends the chain and returns the map built.
        /// </summary>
        DataElementMap Finished();
    }
}
