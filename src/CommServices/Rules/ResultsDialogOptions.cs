/*
 * Declares bit flags for the results dialog, where AllowOverride is the only flag.
 */
using System;
using System.Runtime.InteropServices;

namespace NORLETEC.CommServices.Rules {
	[ComVisible(false)]
	[Flags]
	internal enum ResultsDialogOptions {
		None = 0,
		AllowOverride = 1
	}
}
