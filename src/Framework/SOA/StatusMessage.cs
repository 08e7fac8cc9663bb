/*
 * Carries one status report: severity, numeric codes, text and an optional exception; the debugger
 * shows only its text.
 */
using System;
using System.Diagnostics;

namespace NORLETEC.Framework.SOA
{
    [DebuggerDisplay("{Text}")]
    internal class StatusMessage
    {
        public StatusSeverity Severity { get; set; }

        public uint Code { get; set; }

        public ulong ComponentCode { get; set; }

        public string Text { get; set; }

        public Exception Exception { get; set; }
    }
}
