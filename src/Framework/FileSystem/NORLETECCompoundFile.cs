/*
 * Part of the compound file that closes it from the finalizer. It also reports whether a named
 * stream's bytes look binary, giving false when the name is not found in _streams.
 */
namespace NORLETEC.Framework.FileSystem
{
	public partial class NORLETECCompoundFile
	{
		#region Constructors
		public NORLETECCompoundFile()
		{
		}

		~NORLETECCompoundFile()
		{
			Close(false);
		}

		#endregion

		private static byte[] NullBytes = new byte[0];

		public bool IsBinary(string streamName)
		{
			bool isBinary = false;

			StreamInfo streamInfo;
			if (_streams.TryGetValue(streamName, out streamInfo))
			{
				byte[] rawData = ReadStreamAsByteArray(streamName);
				isBinary = IsBinaryStream(rawData);
			}

			return isBinary;
		}
	}
}
