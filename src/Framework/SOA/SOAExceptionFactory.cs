using System;

namespace NORLETEC.Framework.SOA
{
    internal static class SOAExceptionFactory
    {
        public static SOAException Create(Exception ex)
        {
            if (ex == null)
                return null;
            var text = BuildMessage(ex);
            return new SOAException(text);
        }

        private static string BuildMessage(Exception ex)
        {
            if (ex == null)
                return "(null)";
            return string.Format("Exception: {0}\nMessage: {1}\nStack Trace:{2}\n\nInner: {3}", new object[] { ex.GetType(), ex.Message, ex.StackTrace, BuildMessage(ex.InnerException) });
        }
    }
}
