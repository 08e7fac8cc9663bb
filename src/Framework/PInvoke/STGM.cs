using System;

namespace NORLETEC.Framework.PInvoke
{
	/// <summary>
	/// Storage access and sharing modes.
	/// </summary>
	[Flags]
	internal enum STGM : uint
	{
		SHARE_EXCLUSIVE = 0x00000010
	}
}
