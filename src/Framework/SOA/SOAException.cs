/*
 * Exception that can carry a status severity, a numeric code and a component code taken from a
 * StatusMessage, and keeps those three values across serialization: GetObjectData writes them
 * under fixed names and the protected constructor reads them back under the same names.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace NORLETEC.Framework.SOA
{
    [Serializable]
    internal class SOAException : Exception
    {
        public SOAException()
        {
        }

        public SOAException(string message) : base(message)
        {
        }

        public SOAException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// The message text and attached exception go to the base class; a null message throws
        /// before any property is set.
        /// </summary>
        public SOAException(StatusMessage message) : base(message.Text, message.Exception)
        {
            Severity = message.Severity;
            Code = message.Code;
            ComponentCode = message.ComponentCode;
        }

        /// <summary>
        /// Only the StatusMessage constructor sets these; the other constructors leave them at
        /// their defaults.
        /// </summary>
        public StatusSeverity Severity { get; private set; }
        public uint Code { get; private set; }
        public ulong ComponentCode { get; private set; }
        [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
        protected SOAException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // Severity is stored as an int, so it is cast back to the enum here.
            Severity = (StatusSeverity) info.GetInt32("Severity");
            Code = info.GetUInt32("Code");
            ComponentCode = info.GetUInt64("ComponentCode");
        }

        [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }
            info.AddValue("Severity", (int)Severity);
            info.AddValue("Code", Code);
            info.AddValue("ComponentCode", ComponentCode);
            info.AddValue("Inner", InnerException);
            base.GetObjectData(info, context);            
        }        
    }
}
