/*
 * Turns an exception into an SOAException whose message lists the type, message and stack trace of
 * it and of each inner exception in turn, ending with (null); a null input gives null.
 */
using System;

namespace NORLETEC.Framework.SOA
{
    internal static class SOAExceptionFactory
    {
        public static SOAException Create(Exception ex)
        {
            if (ex == null)
                return null;
            return new SOAException(BuildMessage(ex));
        }

        private static string BuildMessage(Exception ex)
        {
            if (ex == null)
                return "(null)";
            return string.Format("Exception: {0}\nMessage: {1}\nStack Trace:{2}\n\nInner: {3}", ex.GetType(), ex.Message, ex.StackTrace, BuildMessage(ex.InnerException));
        }
    }
}
