using System;

namespace NORLETEC.Framework.PInvoke
{
	/// <summary>
	/// A stream of a compound file, with the IStream calls this code makes.
	/// </summary>
	internal interface IStream
	{
		void Read(byte[] pv, UInt32 cb, out UInt32 pcbRead);

		void Stat(out System.Runtime.InteropServices.STATSTG pstatstg, UInt32 grfStatFlag);
	}
}
