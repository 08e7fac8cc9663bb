using System;
using System.Runtime.Serialization;
using NORLETEC.Framework;

namespace NORLETEC.Framework.Forms
{
	/// <summary>
	/// This is the exception type used specificly for the Form Framework.
	/// </summary>
	[Serializable]
	class FormException : NORLETECFrameworkException
	{
		/// <summary>
		/// Default Constructor
		/// </summary>
		public FormException()
		{
			// Every constructor sets the same HResult so callers can identify form errors by code.
			HResult = (int)HResults.E_FormException;
		}

		/// <summary>
		/// Deserialization Constructor
		/// </summary>
		/// <param name="info">Serialization info</param>
		/// <param name="context">Streaming Context</param>
		public FormException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			HResult = (int)HResults.E_FormException;
		}

		/// <summary>
		/// Formatted message constructor
		/// </summary>
		/// <param name="message">Message with fill in arguments like String.Format</param>
		/// <param name="args">String.Format arguments to fill in message.</param>
		public FormException(string message, params object[] args)
			: base(string.Format(message, args))
		{
			HResult = (int)HResults.E_FormException;
		}

		/// <summary>
		/// Constructor with inner exception
		/// </summary>
		/// <param name="inner">Inner Exception</param>
		/// <param name="message">Message with fill in arguments like String.Format</param>
		/// <param name="args">String.Format arguments to fill in message.</param>
		public FormException(Exception inner, string message, params object[] args)
			: base(inner, string.Format(message, args))
		{
			HResult = (int)HResults.E_FormException;
		}
	}
}
