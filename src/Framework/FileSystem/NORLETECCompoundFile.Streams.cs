using System;
using System.Collections.Generic;

namespace NORLETEC.Framework.FileSystem
{
	/// <summary>
	/// The stream table of a compound file: the streams it holds, by name (case ignored).
	/// </summary>
	public partial class NORLETECCompoundFile
	{
		private class StreamInfo
		{
			public byte[] Data;
		}

		private readonly Dictionary<string, StreamInfo> _streams = new Dictionary<string, StreamInfo>(StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// The bytes of a stream; an empty array for a missing stream or one without data.
		/// </summary>
		private byte[] ReadStreamAsByteArray(string streamName)
		{
			StreamInfo streamInfo;
			return (_streams.TryGetValue(streamName, out streamInfo) && null != streamInfo.Data) ? streamInfo.Data : NullBytes;
		}

		/// <summary>
		/// Classifies the bytes the way NORLETECCompoundStream does.
		/// </summary>
		private static bool IsBinaryStream(byte[] rawData)
		{
			return NORLETECCompoundStream.RawDataTypes.Binary == NORLETECCompoundStream.GetRawDataType(rawData);
		}

		/// <summary>
		/// Drops the stream table; closing is false when called from the finalizer.
		/// </summary>
		protected virtual void Close(bool closing)
		{
			_streams.Clear();
		}
	}
}
