/*
 * Reads IStream contents. GetSize takes the byte length from the cbSize field returned by Stat.
 * ReadAllBytes allocates that many bytes and requests them in a single Read call.
 */
namespace NORLETEC.Framework.PInvoke
{
	internal static class IStreamExtensions
	{
		public static long GetSize(this IStream stream)
		{
			System.Runtime.InteropServices.STATSTG info;
			stream.Stat(out info, 0);
			return info.cbSize;
		}

		public static byte[] ReadAllBytes(this IStream stream)
		{
			long size = stream.GetSize();

			uint bytesRead = 0;
			byte[] bytes = new byte[size];
			stream.Read(bytes, (uint)size, out bytesRead);

			// fail if unable to read all bytes in stream
			if (size != bytesRead)
			{
				throw new System.InvalidOperationException("Unable to read all bytes.");
			}

			return bytes;
		}
	}
}
