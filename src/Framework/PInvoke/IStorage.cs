using System;

namespace NORLETEC.Framework.PInvoke
{
	/// <summary>
	/// A storage (folder) of a compound file, with the IStorage calls this code makes. Methods
	/// return an HRESULT: 0 on success.
	/// </summary>
	internal interface IStorage
	{
		int OpenStream(string pwcsName, IntPtr reserved1, UInt32 grfMode, UInt32 reserved2, out IStream ppstm);

		int OpenStorage(string pwcsName, IStorage pstgPriority, UInt32 grfMode, IntPtr snbExclude, UInt32 reserved, out IStorage ppstg);

		int EnumElements(UInt32 reserved1, IntPtr reserved2, UInt32 reserved3, out IEnumSTATSTG ppenum);

		void Stat(out System.Runtime.InteropServices.STATSTG pstatstg, UInt32 grfStatFlag);
	}
}
