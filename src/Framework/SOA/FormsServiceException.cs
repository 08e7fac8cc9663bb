/*
 * Exception type with the usual constructor set: empty, message only, message with an inner
 * exception, and a protected serialization constructor that passes everything to the base
 * Exception.
 */
using System;
using System.Runtime.Serialization;

namespace NORLETEC.Framework.SOA
{
    internal class FormsServiceException : Exception
    {
        public FormsServiceException()
        {
        }

        public FormsServiceException(string message) : base(message)
        {
        }

        public FormsServiceException(string message, Exception inner) : base(message, inner)
        {
        }

        protected FormsServiceException(
            SerializationInfo info,
            StreamingContext context) : base(info, context)
        {
        }
    }
}
