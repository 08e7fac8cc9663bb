/*
 * Abstract base for framework exceptions: messages are built with string.Format from a format
 * string and arguments, and the non-serialization constructors set HResult to the framework base
 * code.
 */
using System;

namespace NORLETEC.Framework
{
    [Serializable]
    internal abstract class NORLETECFrameworkException : ApplicationException
    {
        public NORLETECFrameworkException() { HResult = (int)HResults.E_BaseNORLETECFramework; }

		/// <summary>
		/// Deserialization keeps the HResult restored from the serialized data instead of setting
		/// the framework code.
		/// </summary>
		public NORLETECFrameworkException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }

        /// <summary>
        /// A "{1}" placeholder with only one argument makes string.Format throw FormatException
        /// before this exception exists.
        /// </summary>
        public NORLETECFrameworkException(string message, params object[] args)
            : base(string.Format(message, args)) { HResult = (int)HResults.E_BaseNORLETECFramework; }

        public NORLETECFrameworkException(Exception inner, string message, params object[] args)
            : base(string.Format(message, args), inner) { HResult = (int)HResults.E_BaseNORLETECFramework; }

    }
}
