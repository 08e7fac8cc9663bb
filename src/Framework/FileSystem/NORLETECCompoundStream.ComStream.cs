/*
 * Serves the COM IStream calls from the in-memory _RawData array and one cursor, _position, which
 * Read, Write, Seek and CopyTo all move. Writing past the end grows the array through SetSize, and
 * every write or resize sets _DataType back to Unknown. Stat reports the name and the current
 * length; Clone copies the bytes and the cursor, so the copy moves on its own.
 */
using System;
using System.Runtime.InteropServices;
using STATSTG = System.Runtime.InteropServices.ComTypes.STATSTG;
using STREAM = System.Runtime.InteropServices.ComTypes.IStream;

namespace NORLETEC.Framework.FileSystem
{
	/// <summary>
	/// The COM stream view of a compound stream: reads and writes RawData from a current
	/// position. Commit, Revert and the region locks have nothing to do on memory.
	/// </summary>
	internal partial class NORLETECCompoundStream
	{
		private long _position;

		void STREAM.Read(byte[] pv, int cb, IntPtr pcbRead)
		{
			int length = (null == _RawData) ? 0 : _RawData.Length;
			// Reads at most what lies past the cursor: with 6 bytes, position 4 and cb 10 it
			// copies 2; a cursor sought beyond the end gives 0.
			int count = (int)Math.Max(0, Math.Min(cb, length - _position));
			if (count > 0)
			{
				Array.Copy(_RawData, _position, pv, 0, count);
				_position += count;
			}
			if (IntPtr.Zero != pcbRead)
			{
				Marshal.WriteInt32(pcbRead, count);
			}
		}

		void STREAM.Write(byte[] pv, int cb, IntPtr pcbWritten)
		{
			long end = _position + cb;
			// Grows the array to end, keeping the old bytes; a gap between the old end and a far
			// cursor stays zero.
			if (null == _RawData || end > _RawData.Length)
			{
				((STREAM)this).SetSize(end);
			}
			Array.Copy(pv, 0, _RawData, _position, cb);
			_position = end;
			_DataType = RawDataTypes.Unknown;
			if (IntPtr.Zero != pcbWritten)
			{
				Marshal.WriteInt32(pcbWritten, cb);
			}
		}

		void STREAM.Seek(long dlibMove, int dwOrigin, IntPtr plibNewPosition)
		{
			// dwOrigin: 0 from the start, 1 from the current position, 2 from the end.
			long origin = (1 == dwOrigin) ? _position : (2 == dwOrigin) ? ((null == _RawData) ? 0 : _RawData.Length) : 0;
			// Only a negative target is refused; seeking past the end is allowed, and a later
			// Write fills the gap.
			if (origin + dlibMove < 0)
			{
				throw new ArgumentOutOfRangeException("dlibMove");
			}
			_position = origin + dlibMove;
			if (IntPtr.Zero != plibNewPosition)
			{
				Marshal.WriteInt64(plibNewPosition, _position);
			}
		}

		void STREAM.SetSize(long libNewSize)
		{
			byte[] data = new byte[libNewSize];
			if (null != _RawData)
			{
				Array.Copy(_RawData, data, Math.Min(_RawData.Length, libNewSize));
			}
			_RawData = data;
			_DataType = RawDataTypes.Unknown;
		}

		void STREAM.CopyTo(STREAM pstm, long cb, IntPtr pcbRead, IntPtr pcbWritten)
		{
			// One Read call of up to cb bytes; only the count actually read is written on and
			// reported.
			byte[] buffer = new byte[cb];
			IntPtr read = Marshal.AllocHGlobal(sizeof(int));
			try
			{
				((STREAM)this).Read(buffer, (int)cb, read);
				int count = Marshal.ReadInt32(read);
				pstm.Write(buffer, count, IntPtr.Zero);
				if (IntPtr.Zero != pcbRead)
				{
					Marshal.WriteInt64(pcbRead, count);
				}
				if (IntPtr.Zero != pcbWritten)
				{
					Marshal.WriteInt64(pcbWritten, count);
				}
			}
			finally
			{
				Marshal.FreeHGlobal(read);
			}
		}

		void STREAM.Commit(int grfCommitFlags)
		{
		}

		void STREAM.Revert()
		{
		}

		void STREAM.LockRegion(long libOffset, long cb, int dwLockType)
		{
		}

		void STREAM.UnlockRegion(long libOffset, long cb, int dwLockType)
		{
		}

		void STREAM.Stat(out STATSTG pstatstg, int grfStatFlag)
		{
			pstatstg = new STATSTG();
			pstatstg.pwcsName = _Name;
			pstatstg.type = 2; // STGTY_STREAM
			pstatstg.cbSize = (null == _RawData) ? 0 : _RawData.Length;
		}

		void STREAM.Clone(out STREAM ppstm)
		{
			NORLETECCompoundStream clone = new NORLETECCompoundStream(_Name, (null == _RawData) ? null : (byte[])_RawData.Clone());
			clone._position = _position;
			ppstm = clone;
		}
	}
}
