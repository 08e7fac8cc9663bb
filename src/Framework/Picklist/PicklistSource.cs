using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace NORLETEC.Framework.Picklist
{
    /// <summary>
    /// Abstract picklist source wrapper. Provides for a loadable source of
    /// picklist information.
    /// </summary>
    abstract class PicklistSource : IPicklistSource, IDisposable
    {
        /// <summary>
        /// Dispose the picklist source.
        /// </summary>
        /// <param name="disposing">flag to indicate whether or not to
        /// dispose.</param>
        public abstract void Dispose(bool disposing);

        /// <summary>
        /// Gets the global tags.
        /// </summary>
        public abstract IEnumerable<string> GetGlobalTags();

        /// <summary>
        /// Reads a global tag from the picklist source.
        /// </summary>
        /// <param name="globalTag">The global tag.</param>
        /// <returns>The picklist data in the global tag if found, null otherwise.</returns>
        public abstract byte[] ReadGlobalTag(string globalTag);

        /// <summary>
        /// Gets a list of form ids from the picklist source.
        /// </summary>
        /// <returns>List of form IDs if found, empty list otherwise.</returns>
        public abstract IEnumerable<string> GetForms();

        /// <summary>
        /// Reads the picklist data from a given form.
        /// </summary>
        /// <param name="formId">The ID of the form to retrieve.</param>
        /// <returns>Returns the picklist data of the form.</returns>
        public abstract IEnumerable<PicklistData> ReadFormTags(string formId);

        /// <summary>
        /// Finalizes an instance of the <see cref="PicklistSource"/> class.
        /// </summary>
        ~PicklistSource() { Dispose(false); }

        /// <summary>
        /// Dispose this instance.
        /// </summary>
        public void Dispose() { Dispose(true); GC.SuppressFinalize(this); }

        /// <summary>
        /// Protect from being instantiated.
        /// </summary>
        protected PicklistSource() { }
    }
}
