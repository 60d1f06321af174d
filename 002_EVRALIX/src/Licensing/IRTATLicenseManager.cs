namespace EVRALIX.Licensing
{
    /// <summary>
    /// Contract for one product's feature flags. The Allow flags and IsLicensed are settable so
    /// that one manager's state can be copied into another through SetLicenseDetails.
    /// </summary>
    public interface IRTATLicenseManager
    {
        /// <summary>
        /// Status of the licensing. Please note that status will not be checked on the 
        /// Preview release!!! It does not make sense, as we can always check out a 
        /// "preview license".
        /// </summary>
        /// <seealso cref="FLEX_ERROR"/>
        FLEX_ERROR Status { get; set; }

        /// <summary>
        /// Is the license key valid for certain items.
        /// </summary>
        bool IsLicensed { get; set; }

        /// <summary>
        /// Allows 400 level features. Built into RTAT as an exclusion of some features.
        /// </summary>
        bool Allow400Features { get; set; }

        /// <summary>
        /// Allows 500 level features. Built into RTAT as an exclusion of some features.
        /// </summary>
        bool Allow500Features { get; set; }

        /// <summary>
        /// True if can do ATeasyCDN converter level
        /// </summary>
        bool ATEasyCDNConverterAvailable { get; }

        /// <summary>
        /// True if license to use the dependant matrix.
        /// </summary>
        bool DependencyMatrixAvailable {  get; }

        /// <summary>
        /// True when the license allows the DASH converter.
        /// </summary>
        bool DASHConverterAvailable { get; }

        /// <summary>
        /// Can use the RALNEREL diagnostic exporter.
        /// </summary>
        bool RALNERELDiagnosticExportAvailable { get; }

        /// <summary>
        /// Can use the Xpedition converter
        /// </summary>
        bool XpeditionImportAvailable { get; }

        /// <summary>
        /// Check out all the available licenses on startup and hold them
        /// as floaters to prevent an application startup to freeze 
        /// boxes with the same key. Just clear the physical license manager reference 
        /// before shutdown.
        /// </summary>
        /// <param name="status"></param>
        void CheckOutAllLicenses(out FLEX_ERROR status);

        /// <summary>
        /// Releases the licenses held by CheckOutAllLicenses. Call it before shutdown so that
        /// floating seats go back to the server.
        /// </summary>
        void ClearRTATLicenses();

        /// <summary>
        /// Set the license details by passing in a licence manager for controlling
        /// licenses on familiy products, such as readiness checker.
        /// </summary>
        /// <param name="licenseManager"></param>
        void SetLicenseDetails(IRTATLicenseManager licenseManager);
    }
}
