/*
 * Extension methods over the COM IStorage interface that open child storages and streams and list
 * child names. The open overloads without a mode use STGM.SHARE_EXCLUSIVE. Whatever the underlying
 * open call returns is ignored, and only a null out value counts as failure; that case throws
 * InvalidOperationException. GetChildren walks the element enumerator one entry at a time and
 * filters the names by element type.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace NORLETEC.Framework.PInvoke
{
	internal static class IStorageExtensions
	{
		public static IStorage OpenStorage(this IStorage storage, string filename)
		{
			return OpenStorage(storage, filename, STGM.SHARE_EXCLUSIVE);
		}

		public static IStorage OpenStorage(this IStorage storage, string filename, STGM stgm)
		{
			IStorage subStorage;

			storage.OpenStorage(filename, null, (UInt32)stgm, IntPtr.Zero, 0, out subStorage);
			if (subStorage == null)
			{
				throw new InvalidOperationException(string.Format("Unable to open storage file: {0}", filename));
			}

			return subStorage;
		}

		public static IStream OpenStream(this IStorage storage, string streamName)
		{
			return OpenStream(storage, streamName, STGM.SHARE_EXCLUSIVE);
		}

		public static IStream OpenStream(this IStorage storage, string streamName, STGM stgm)
		{
			IStream stream;

			storage.OpenStream(streamName, IntPtr.Zero, (UInt32)stgm, 0, out stream);
			if (stream == null)
			{
				throw new InvalidOperationException(string.Format("Unable to open stream name: {0}", streamName));
			}

			return stream;
		}


		public static IEnumerable<string> GetChildStorages(this IStorage storage)
		{
			return GetChildren(storage, false, true);
		}

		public static IEnumerable<string> GetChildStreams(this IStorage storage)
		{
			return GetChildren(storage, true, false);
		}

		public static IEnumerable<string> GetChildren(this IStorage storage)
		{
			return GetChildren(storage, true, true);
		}

		public static IEnumerable<string> GetChildren(this IStorage storage, bool includeStreams, bool includeStorages)
		{
			IList<string> children = new List<string>();

			STATSTG element;
			// Stat only seeds the one-slot buffer below; the first Next overwrites it before any
			// element is examined.
			storage.Stat(out element, 0);

			IEnumSTATSTG enumerator;
			storage.EnumElements(0, IntPtr.Zero, 0, out enumerator);

			UInt32 celtFetched;
			// A one-element array is reused for every Next call, so each iteration copies the
			// entry out of slot 0 before testing it.
			STATSTG[] elements = new[] { element };
			UInt32 result = enumerator.Next(1, elements, out celtFetched);
			// Loops while Next returns S_OK, which is 0; S_FALSE (the end) or a failure code ends it.
			while (0 == result)
			{
				element = elements[0];
				// An element that is neither a stream nor a storage is never added, whatever the
				// flags are.
				if ((uint)StorageType.STGTY_STREAM == element.type)
				{
					if (includeStreams)
					{
						children.Add(element.pwcsName);
					}
				}
				if ((uint)StorageType.STGTY_STORAGE == element.type)
				{
					if (includeStorages)
					{
						children.Add(element.pwcsName);
					}
				}

				result = enumerator.Next(1, elements, out celtFetched);
			}

			return children;
		}
	}
}
