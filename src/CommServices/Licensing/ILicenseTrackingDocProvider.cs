/*
 * Declares loading and saving of a tracking document, with a default file path.
 */
namespace NORLETEC.CommServices.Licensing {
    internal interface ILicenseTrackingDocProvider {
        string DefaultFilePath { get; }
        void Save(ILicenseTrackingDoc doc);
        ILicenseTrackingDoc Load();
    }
} // namespace NORLETEC.CommServices.Licensing
