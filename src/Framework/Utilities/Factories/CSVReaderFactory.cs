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
        public CSV.ICSVReader Create(Stream stream)
        {
            return new CSVReader(stream);
        }

        public ICSVReader Create(Stream stream, bool readIt)
        {
            return new CSVReader(stream, readIt);
        }

        /// <summary>
        /// Creates a CSV reader.
        /// </summary>
        public CSV.ICSVReader Create(string fileName)
        {
            return new CSVReader(fileName);
        }

        public ICSVReader Create(string fileName, bool readIt)
        {
            return new CSVReader(fileName, readIt);
        }
    }
}
