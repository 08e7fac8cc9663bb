/*
 * Declares flag enums for compound file elements and FindFirst searches; IncludeSubFolders sits in
 * a high bit, apart from the bits that choose directories or files.
 */
using System;

namespace NORLETEC.Framework.FileSystem {
	#region Public Enum

	[Flags]
	public enum Elements {
		Storage	= 0x00000001,
		Stream	= 0x00000002
	}

	[Flags]
	public enum FindFirstFlags {
		None				= 0x00000000,
		Directory			= 0x00000001,
		File				= 0x00000002,
		Reserved1			= 0x00000004,
		Reserved2			= 0x00000010,
		Reserved3			= 0x00000020,
		IncludeSubFolders	= 0x00008000
	}
	#endregion
}
