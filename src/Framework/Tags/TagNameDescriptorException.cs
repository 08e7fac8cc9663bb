using System;
using System.Runtime.Serialization;

namespace NORLETEC.Framework.Tags
{
    /// <summary>
    /// Every constructor sets HResult to E_TagNameDescriptorException, so callers can recognise
    /// this failure by its HResult as well as by its type.
    /// </summary>
    [Serializable]
    class TagNameDescriptorException : NORLETECFrameworkException
    {
		/// <summary>
        /// Initializes a new instance of the <see cref="TagNameDescriptorException"/> class.
        /// </summary>
        public TagNameDescriptorException() : base()
		{
            HResult = (int) HResults.E_TagNameDescriptorException;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="TagNameDescriptorException"/> class.
		/// </summary>
        public TagNameDescriptorException(SerializationInfo info, StreamingContext context) 
            : base(info, context)
		{
            HResult = (int) HResults.E_TagNameDescriptorException;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="TagNameDescriptorException"/> class 
		/// using the specified format and arguments.
		/// </summary>
        public TagNameDescriptorException(string message, params object[] args)
            : base(string.Format(message, args))
		{
            // The message is a composite format string, so a literal '{' or '}' in it must be
            // doubled or string.Format throws FormatException.
            HResult = (int) HResults.E_TagNameDescriptorException;
		}
    }
}
