using System.ComponentModel;
using System.Runtime.InteropServices;

namespace NORLETEC.CommServices.Rules {
	/// <summary>
	/// A factory class for creating the appripriate rules engine for a given PDS-i version
	/// </summary>
	[ComVisible(false)]
    internal static class RulesEngineFactory {

		/// <summary>
		/// Creates a new rules engine depending on if a rule file is passed or not.
		/// This is here for legacy reasons primarily.
		/// </summary>
		public static IRulesEngineAdapter Create(IRegistryOptions registryOptions, ILogger logger, string ruleName) {
			// The rule name is ignored; this overload always asks for the ReviewMaster adapter.
			return Create(registryOptions, logger, RulesEngineAdapterTypes.ReviewMaster);
		}

		/// <summary>
		/// Creates a new instance of the requested managed object implementor for rules.
		/// </summary>
		public static IRulesEngineAdapter Create(IRegistryOptions registryOptions, ILogger logger,
			RulesEngineAdapterTypes adapterType) {
			// RulesNg is rejected with an exception; every other adapter type gets a
			// ReviewMasterAdapter.
			if (RulesEngineAdapterTypes.RulesNg == adapterType) {
				throw new InvalidEnumArgumentException("Rules NG adapter not currently supported.");
			}

			return new ReviewMasterAdapter(registryOptions, logger);
		}
		
	}
}
