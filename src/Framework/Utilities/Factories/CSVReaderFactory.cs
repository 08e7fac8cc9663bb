using System.IO;
using NORLETEC.Framework.Utilities.CSV;

namespace NORLETEC.Framework.Utilities.Factories
{
    /// <summary>
    /// CSV reader factory object.
    /// </summary>
    internal class CSVReaderFactory : ICSVReaderFactory
    {
        /// <summary>
        /// Creates a CSV reader.
        /// </summary>
        public ICSVReader Create(Stream stream)
        {
            return new CSVReader(stream);
        }

        /// <summary>
        /// skipHeader is passed through to CSVReader; the overloads without it leave the choice to
        /// CSVReader's own constructor.
        /// </summary>
        public ICSVReader Create(Stream stream, bool skipHeader)
        {
            return new CSVReader(stream, skipHeader);
        }

        /// <summary>
        /// Creates a CSV reader.
        /// </summary>
        public ICSVReader Create(string fileName)
        {
            // The file is opened by CSVReader, not by this factory.
            return new CSVReader(fileName);
        }

        public ICSVReader Create(string fileName, bool skipHeader)
        {
            return new CSVReader(fileName, skipHeader);
        }
    }
}
