/*
 * Declares bit flags for two rules engine adapters, so one value can name both.
 */
using System;
using System.Runtime.InteropServices;

namespace NORLETEC.CommServices.Rules {
	[ComVisible(false)]
	[Flags]
	internal enum RulesEngineAdapterTypes {
		ReviewMaster = 0x00000001,
		RulesNg = 0x00000002
	} // enum RulesEngineAdapterTypes
} // namespace NORLETEC.CommServices.Rules
