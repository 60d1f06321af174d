using System.Linq;

namespace EVRALIX.Licensing
{
    /// <summary>
    /// Define the license manager interface for inheritence. All WB licensing
    /// shares this, and the implementation allows change from electronic to
    /// physical licensing.
    /// </summary>
    public interface IWBLicenseManager
    {
        /// <summary>
        /// True when a valid license was found for the product.
        /// </summary>
        bool IsLicensed { get; set; }

        /// <summary>
        /// Some releases are delivered without a license. The application
        /// should automatically create a preview license.
        /// </summary>
        bool IsPreview { get; set; }

        /// <summary>
        /// Set true if we are an API client. Force external GUI level.
        /// </summary>
        bool IsAPI { get; set; }

        /// <summary>
        /// Allow 400 level features.  Some 400 series feature are 
        /// excluded in the 500 series releases through the use of
        /// flex licensing features. This allows us to add levels.
        /// </summary>
        bool Allow400Features { get; set; }

        /// <summary>
        /// Allow 500 level features.  Some 400 series feature are 
        /// excluded in the 500 series releases through the use of
        /// flex licensing features. This allows us to add levels.
        /// </summary>
        bool Allow500Features { get; set; }

        /// <summary>
        /// We are neither a preview or an API.
        /// </summary>
        bool IsNotPreviewOrAPI { get; }

        /// <summary>
        /// The product that the current license grants.
        /// </summary>
        LicensedProduct LicensedProduct { get; }

        /// <summary>
        /// These four flags report whether each optional feature is allowed by the current license.
        /// They are read-only, so they can only be derived from checkout results.
        /// </summary>
        bool ATMLTestResultsAvailable { get; }

        bool PDELTestResultsAvailable { get; }

        bool DatabaseLicenseAvailable { get; }

        bool DynamicReasonerLicenseAvailable { get; }

        /// <summary>
        /// The product and version of the client that started this manager. They are settable
        /// because the caller supplies them.
        /// </summary>
        LicensedProduct CallingProduct { get; set; }

        string CallingVersion { get; set; }

        /// <summary>
        /// Some calling clients may not ever start the main
        /// application, such as VisTool starting stand-alone.
        /// </summary>
        bool StartedFromMain { get; set; }

        /// <summary>
        /// For methods using floating licenses
        /// </summary>
        string PDELLicenseLevel { get; }

        /// <summary>
        /// Copies the license levels from another manager, so that family products share one
        /// checkout result.
        /// </summary>
        void SetLicenseLevels(IWBLicenseManager licenseManager);

        /// <summary>
        /// Releases the licenses taken by CheckOutAllLicenses.
        /// </summary>
        void ClearWorkbenchLicenses();

        /// <summary>
        /// Special call to allow the third-party API to
        /// not pop-up the demo window. Actually, sets the preview 
        /// flag to true so we can check out a license, but it is only ok 
        /// to do if external GUI is turned off.
        /// </summary>
        void AllowSpecialAccess();

        /// <summary>
        /// Checkout WB licenses before any items are run by user.
        /// </summary>
        /// <param name="status"></param>
        void CheckOutAllLicenses(out FLEX_ERROR status);
    }
}
