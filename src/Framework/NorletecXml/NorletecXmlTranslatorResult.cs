using System.Collections.Generic;
using System.Linq;
using NORLETEC.Framework.SOA;

namespace NORLETEC.Framework.NorletecXml
{
    /// <summary>
    /// Outcome of one translation: success, the messages logged, the time taken in milliseconds
    /// and, for export, the file written.
    /// </summary>
    internal class NorletecXmlTranslatorResult
    {
        public NorletecXmlTranslatorResult(bool successful, IEnumerable<StatusMessage> messages, int elapsedMilliseconds)
            : this(successful, messages, elapsedMilliseconds, null)
        {
        }

        public NorletecXmlTranslatorResult(bool successful, IEnumerable<StatusMessage> messages, int elapsedMilliseconds, string outputFilename)
        {
            Successful = successful;
            // A copy, so the translator's next call does not change this result's messages.
            Messages = messages.ToList();
            ElapsedMilliseconds = elapsedMilliseconds;
            OutputFilename = outputFilename;
        }

        public bool Successful { get; private set; }
        public IEnumerable<StatusMessage> Messages { get; private set; }
        public int ElapsedMilliseconds { get; private set; }
        public string OutputFilename { get; private set; }
    }
}
