using System;
using System.Runtime.InteropServices;

namespace NORLETEC.Framework.PInvoke
{
	/// <summary>
	/// Wraps the OLE structured storage calls from ole32.
	/// </summary>
	internal static class StructuredStorage
	{
		[DllImport("ole32.dll")]
		private static extern int StgIsStorageFile([MarshalAs(UnmanagedType.LPWStr)] string pwcsName);

		[DllImport("ole32.dll")]
		private static extern int StgOpenStorage([MarshalAs(UnmanagedType.LPWStr)] string pwcsName, IStorage pstgPriority, STGM grfMode, IntPtr snbExclude, UInt32 reserved, out IStorage ppstgOpen);

		public static bool IsStorageFile(string filename)
		{
			// Only S_OK counts as a storage file; S_FALSE and errors both return false.
			return 0 == StructuredStorage.StgIsStorageFile(filename);
		}

		public static IStorage OpenStorage(string filename)
		{
			// Defaults to exclusive sharing, so a second open of the same file can fail while this
			// one is held.
			return OpenStorage(filename, STGM.SHARE_EXCLUSIVE);
		}

		public static IStorage OpenStorage(string filename, STGM stgm)
		{
			IStorage storage = null;
			// Any nonzero HRESULT throws, including success codes other than S_OK.
			if (0 != StructuredStorage.StgOpenStorage(filename, null, stgm, IntPtr.Zero, 0, out storage))
			{
				throw new InvalidOperationException(string.Format("Unable to open storage file: {0}", filename));
			}
			return storage;
		}
	}
}
