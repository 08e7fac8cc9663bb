namespace NORLETEC.CommServices {
    /// <summary>
    /// Interface to define constants used for retrieving and storing registry values
    /// </summary>
    internal interface IRegistryOptions {
        /// <summary>
        /// Registry value names and paths only; the members expose values and run the register and
        /// unregister steps.
        /// </summary>
        string ExceptionMessage { get; }
        string BaseRegistryKeyTempl { get; }
        string VendorName { get; }
        string BaseRegistryKey { get; }
        string BaseFolder { get; }
        string RulesFolder { get; }
        string BaseeServicesPath { get; }
        string TranslatorsPath { get; }
        /// <summary>
        /// The register and unregister steps come in a pair, so each should undo what the other
        /// does.
        /// </summary>
        void OnRegister();
        void OnUnRegister();
    }
}
