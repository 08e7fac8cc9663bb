/*
 * Error raised by PakBuilder, with constructors for plain, serialized, formatted and wrapped
 * messages.
 */
using System;
using System.Runtime.Serialization;

namespace NORLETEC.Framework.ReportUtils
{
	[Serializable]
	internal class PakBuilderException : System.ApplicationException
	{
		public PakBuilderException()
		{
		}

		public PakBuilderException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
			: base (info, context)
		{
		}

		/// <summary>
		/// The message goes through String.Format, so literal braces in it must be doubled.
		/// </summary>
		public PakBuilderException(string message, params object[] args)
			: base(String.Format(message, args))
		{
		}

		public PakBuilderException(Exception inner, string message, params object[] args)
            : base(String.Format(message, args), inner)
		{
		}
	}
}
