using System.Collections.Generic;
using System.IO;

namespace NORLETEC.Framework.Utilities.CSV
{
    /// <summary>
    /// One line of a CSV file, split into its values.
    /// </summary>
    internal interface ICSVLineEntry
    {
        /// <summary>The values of the line, in column order.</summary>
        IList<string> Items { get; }
    }

    /// <summary>
    /// Reads the lines of a CSV file.
    /// </summary>
    internal interface ICSVReader
    {
        /// <summary>The data lines of the file, in file order.</summary>
        IList<ICSVLineEntry> LineEntryList { get; }
    }

    /// <summary>
    /// Creates CSV readers over a stream or a file; skipHeader set means the first line is a
    /// header and not a data line.
    /// </summary>
    internal interface ICSVReaderFactory
    {
        ICSVReader Create(Stream stream);
        ICSVReader Create(Stream stream, bool skipHeader);
        ICSVReader Create(string fileName);
        ICSVReader Create(string fileName, bool skipHeader);
    }
}
