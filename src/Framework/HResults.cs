namespace NORLETEC.Framework
{
	/// <summary>
	/// The HResult codes of the framework's exceptions. They are customer codes (severity and
	/// customer bits set), so they never collide with system codes; callers pass them as uint
	/// and compare them as (int).
	/// </summary>
	internal static class HResults
	{
		public static readonly uint E_BaseNORLETECFramework = 0xA0040000;
		public static readonly uint E_TagNameDescriptorException = 0xA0040001;
		public static readonly uint E_FormException = 0xA0040002;
		public static readonly uint E_InvalidCompoundStreamFormat = 0xA0040003;
		public static readonly uint E_RapidFileXLicense = 0xA0040004;
		public static readonly uint E_InvalidRapidFileObject = 0xA0040005;
		public static readonly uint E_InvalidFileHandle = 0xA0040006;
		public static readonly uint E_ErrorOpeningFile = 0xA0040007;
		public static readonly uint E_LibraryNotLicensed = 0xA0040008;
	}
}
