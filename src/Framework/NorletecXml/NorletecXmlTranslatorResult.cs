/*
 * Holds the outcome of one translation, built through either constructor, and exposes only whether
 * it succeeded.
 */
using System.Collections.Generic;
using NORLETEC.Framework.SOA;

namespace NORLETEC.Framework.NorletecXml
{
    /// <summary>
    /// Outcome of one translation: whether it succeeded.
    /// </summary>
    internal class NorletecXmlTranslatorResult
    {
        /// <summary>
        /// Chains to the four-argument constructor with a null output filename.
        /// </summary>
        public NorletecXmlTranslatorResult(bool successful, IEnumerable<StatusMessage> messages, int elapsedMilliseconds)
            : this(successful, messages, elapsedMilliseconds, null)
        {
        }

        public NorletecXmlTranslatorResult(bool successful, IEnumerable<StatusMessage> messages, int elapsedMilliseconds, string outputFilename)
        {
            Successful = successful;
        }

        /// <summary>
        /// Only the constructor sets this, so it stays fixed once the result exists.
        /// </summary>
        public bool Successful { get; private set; }
    }
}
