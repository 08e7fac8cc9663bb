/*
 * Opens compound files from disk through private wrappers that forward to the Ole32 class.
 * IsStorageFile and OpenStorage both treat only a zero return as success. OpenStorage defaults to
 * exclusive sharing, and any nonzero status makes it throw InvalidOperationException.
 */
using System;
using System.Runtime.InteropServices;

namespace NORLETEC.Framework.PInvoke
{
	internal static class StructuredStorage
	{
		// ole32.dll: the managed stand-in in stubs/Ole32
		private static int StgIsStorageFile([MarshalAs(UnmanagedType.LPWStr)] string pwcsName) { return Ole32.StgIsStorageFile(pwcsName); }

		// ole32.dll: the managed stand-in in stubs/Ole32
		private static int StgOpenStorage([MarshalAs(UnmanagedType.LPWStr)] string pwcsName, IStorage pstgPriority, STGM grfMode, IntPtr snbExclude, UInt32 reserved, out IStorage ppstgOpen) { return Ole32.StgOpenStorage(pwcsName, pstgPriority, grfMode, snbExclude, reserved, out ppstgOpen); }

		public static bool IsStorageFile(string filename)
		{
			// StgIsStorageFile returns S_FALSE for an existing file that is not a compound file,
			// so only zero (S_OK) yields true.
			return 0 == StructuredStorage.StgIsStorageFile(filename);
		}

		public static IStorage OpenStorage(string filename)
		{
			return OpenStorage(filename, STGM.SHARE_EXCLUSIVE);
		}

		/// <summary>
		/// A storage is returned only after a zero status; the caller then owns it and must release
		/// it.
		/// </summary>
		public static IStorage OpenStorage(string filename, STGM stgm)
		{
			IStorage storage = null;
			if (0 != StructuredStorage.StgOpenStorage(filename, null, stgm, IntPtr.Zero, 0, out storage))
			{
				throw new InvalidOperationException(string.Format("Unable to open storage file: {0}", filename));
			}
			return storage;
		}
	}
}
