namespace NORLETEC.Framework.PInvoke
{
	/// <summary>
	/// The kind of an element of a storage, as STATSTG.type gives it.
	/// </summary>
	internal enum StorageType
	{
		STGTY_STORAGE = 1,
		STGTY_STREAM = 2
	}
}
