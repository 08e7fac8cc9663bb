// Stand-in for ole32.dll's structured storage (StgIsStorageFile, StgOpenStorage and the IStorage,
// IStream and IEnumSTATSTG objects they hand out), which does not exist here, over OpenMcdf.
using System;
using System.Collections.Generic;
using System.IO;
using OpenMcdf;
using STATSTG = System.Runtime.InteropServices.STATSTG;

namespace NORLETEC.Framework.PInvoke
{
	internal static class Ole32
	{
		public const int S_OK = 0;
		public const int S_FALSE = 1;
		public const int STG_E_FILENOTFOUND = unchecked((int)0x80030002);
		public const int STG_E_FILEALREADYEXISTS = unchecked((int)0x80030050);

		/// <summary>
		/// S_OK when the file is a compound file, S_FALSE when it is not, STG_E_FILENOTFOUND when missing.
		/// </summary>
		public static int StgIsStorageFile(string pwcsName)
		{
			if (!File.Exists(pwcsName))
				return STG_E_FILENOTFOUND;
			byte[] signature = { 0xD0, 0xCF, 0x11, 0xE0, 0xA1, 0xB1, 0x1A, 0xE1 };
			byte[] head = new byte[signature.Length];
			using (FileStream fs = new FileStream(pwcsName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			{
				if (fs.Read(head, 0, head.Length) != head.Length)
					return S_FALSE;
			}
			for (int i = 0; i < head.Length; i++)
			{
				if (head[i] != signature[i])
					return S_FALSE;
			}
			return S_OK;
		}

		/// <summary>
		/// Opens a compound file read-only as its root storage; SHARE_EXCLUSIVE denies other opens.
		/// </summary>
		public static int StgOpenStorage(string pwcsName, IStorage pstgPriority, STGM grfMode, IntPtr snbExclude, UInt32 reserved, out IStorage ppstgOpen)
		{
			ppstgOpen = null;
			int isStorage = StgIsStorageFile(pwcsName);
			if (S_OK != isStorage)
				return (S_FALSE == isStorage) ? STG_E_FILEALREADYEXISTS : isStorage;
			FileShare share = (STGM.SHARE_EXCLUSIVE == (grfMode & STGM.SHARE_EXCLUSIVE)) ? FileShare.None : FileShare.ReadWrite;
			FileStream fs = new FileStream(pwcsName, FileMode.Open, FileAccess.Read, share);
			RootStorage root = RootStorage.Open(fs, StorageModeFlags.None);
			ppstgOpen = new McdfStorage(root);
			return S_OK;
		}
	}

	/// <summary>
	/// IStorage over an OpenMcdf storage.
	/// </summary>
	internal class McdfStorage : IStorage, IDisposable
	{
		private readonly Storage _storage;

		public McdfStorage(Storage storage)
		{
			_storage = storage;
		}

		public int OpenStream(string pwcsName, IntPtr reserved1, UInt32 grfMode, UInt32 reserved2, out IStream ppstm)
		{
			CfbStream stream;
			ppstm = _storage.TryOpenStream(pwcsName, out stream) ? new McdfStream(stream) : null;
			return (null == ppstm) ? Ole32.STG_E_FILENOTFOUND : Ole32.S_OK;
		}

		public int OpenStorage(string pwcsName, IStorage pstgPriority, UInt32 grfMode, IntPtr snbExclude, UInt32 reserved, out IStorage ppstg)
		{
			Storage storage;
			ppstg = _storage.TryOpenStorage(pwcsName, out storage) ? new McdfStorage(storage) : null;
			return (null == ppstg) ? Ole32.STG_E_FILENOTFOUND : Ole32.S_OK;
		}

		public int EnumElements(UInt32 reserved1, IntPtr reserved2, UInt32 reserved3, out IEnumSTATSTG ppenum)
		{
			List<STATSTG> elements = new List<STATSTG>();
			foreach (EntryInfo entry in _storage.EnumerateEntries())
				elements.Add(McdfEnumSTATSTG.ToStatStg(entry));
			ppenum = new McdfEnumSTATSTG(elements, 0);
			return Ole32.S_OK;
		}

		public void Stat(out STATSTG pstatstg, UInt32 grfStatFlag)
		{
			pstatstg = McdfEnumSTATSTG.ToStatStg(_storage.EntryInfo);
		}

		/// <summary>
		/// Releasing the root storage closes its file.
		/// </summary>
		public void Dispose()
		{
			(_storage as RootStorage)?.Dispose();
		}
	}

	/// <summary>
	/// IStream over an OpenMcdf stream.
	/// </summary>
	internal class McdfStream : IStream
	{
		private readonly CfbStream _stream;

		public McdfStream(CfbStream stream)
		{
			_stream = stream;
		}

		public void Read(byte[] pv, UInt32 cb, out UInt32 pcbRead)
		{
			int read = 0;
			int n;
			while (read < cb && 0 != (n = _stream.Read(pv, read, (int)cb - read)))
				read += n;
			pcbRead = (UInt32)read;
		}

		public void Stat(out STATSTG pstatstg, UInt32 grfStatFlag)
		{
			pstatstg = McdfEnumSTATSTG.ToStatStg(_stream.EntryInfo);
		}
	}

	/// <summary>
	/// Walks a snapshot of a storage's elements. Next gives S_OK while it fills every slot asked
	/// for, S_FALSE once the end is reached.
	/// </summary>
	internal class McdfEnumSTATSTG : IEnumSTATSTG
	{
		private readonly List<STATSTG> _elements;
		private int _position;

		public McdfEnumSTATSTG(List<STATSTG> elements, int position)
		{
			_elements = elements;
			_position = position;
		}

		public static STATSTG ToStatStg(EntryInfo entry)
		{
			STATSTG stat = new STATSTG();
			stat.pwcsName = entry.Name;
			stat.type = (int)((EntryType.Storage == entry.Type) ? StorageType.STGTY_STORAGE : StorageType.STGTY_STREAM);
			stat.cbSize = entry.Length;
			return stat;
		}

		public uint Next(uint celt, STATSTG[] rgelt, out uint pceltFetched)
		{
			pceltFetched = 0;
			while (pceltFetched < celt && _position < _elements.Count)
				rgelt[pceltFetched++] = _elements[_position++];
			return (pceltFetched == celt) ? 0u : 1u;
		}

		public void Skip(uint celt)
		{
			_position = (int)Math.Min(_elements.Count, _position + celt);
		}

		public void Reset()
		{
			_position = 0;
		}

		public IEnumSTATSTG Clone()
		{
			return new McdfEnumSTATSTG(_elements, _position);
		}
	}
}
