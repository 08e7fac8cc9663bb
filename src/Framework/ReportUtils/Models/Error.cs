/*
 * Holds a readable problem description and, when one was caught, the exception.
 */
using System;

namespace NORLETEC.Framework.ReportUtils.Models
{
    internal class Error
    {
        public string Description { get; set; }
        public Exception Exception { get; set; }
    }
}
