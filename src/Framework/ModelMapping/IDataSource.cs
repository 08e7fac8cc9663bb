using System;
using System.Collections.Generic;

using NORLETEC.Framework.Forms.Sky;
using NORLETEC.Framework.InteropServices;

namespace NORLETEC.Framework.ModelMapping {
    /// <summary>Provides access to the tag data of a report.</summary>
    internal interface IDataSource {

        /// <summary>Gets the main form (first form) from the report.</summary>
        /// <exception cref="ArgumentException">If report stream is not open.</exception>
        string MainForm { get; }

        /// <summary>Gets an enumeration of comparable matches.</summary>
        IEnumerable<NORLETEC.Framework.ReportUtils.ComparableInfoEntry> ComparableInfoEntries { get; }

        /// <summary>Gets the comparable path.</summary>
        /// <param name="group">FormGroup.</param>
        /// <param name="instance">Instance or instance offset.</param>
        /// <returns>The comparable path.</returns>
        string GetComparablePath(FormGroup group, int instance);

        /// <summary>Read a field from the binding stream.</summary>
        /// <param name="tagPath">The tag path.</param>
        /// <returns>String if field exists binding field else null.</returns>
        string ReadTagData(string tagPath);

        /// <summary>Write to a field's stream in the binding stream.</summary>
        /// <param name="tagPath">The tag path.</param>
        /// <param name="data">The data formatted as UTF-16.</param>
        void WriteTagData(string tagPath, string data);
        /// <summary>
        /// The four ushort values are raw flag and format words with their extended parts, written
        /// to the field as they are.
        /// </summary>
        void WriteTagData(string tagPath, string data, ushort flags, ushort flagsEx, ushort format, ushort formatEx);

        /// <summary>Determines whether the field exists.</summary>
        /// <param name="tagPath">The tag path.</param>
        /// <returns>True if field exists.</returns>
        bool HasField(string tagPath);

        /// <summary>Gets the field flags.</summary>
        /// <param name="tagPath">The tag path.</param>
        ulong GetFlags(string tagPath);

        /// <summary>Gets the field format.</summary>
        /// <param name="tagPath">The tag path.</param>
        ulong GetFormat(string tagPath);
    }
}
