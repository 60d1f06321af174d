using System;
using FlexNet;

namespace EVRALIX.Licensing
{
    /// <summary>
    /// 
    /// Class: AbstractLicenseManager
    /// 
    /// Notes: ALL the common features for Data Visualization programs are defined here.
    /// 
    /// The Data Visualization Platform involves a number of products, all of which use Flexnet Publisher for licensing.
    /// 
    /// 
    /// </summary>
    public class AbstractLicenseManager
    {
        /// <summary>
        /// Gets or sets the status of the feature check. It should be LM_NOERROR if there are no errors.
        /// </summary>
        /// <value>
        /// The status.
        /// </value>
        public FLEX_ERROR Status
        {
            get => _status;
            set => _status = value;
        }

        /// <summary>
        /// Contact the server dameon and get a check out of the license.
        /// All features are checked to verify if a license is available.  Once it is, its license key
        /// is checked out and ready for use.
        /// </summary>
        /// <param name="featurestatus">The featurestatus.</param>
        /// <returns></returns>
        private bool CheckLicense(string licenseProduct, string licenseVersion, out FLEX_ERROR featurestatus)
        {
            int result = 0;
            bool licensed = false;

            if (_license == null)
            {
                _license = new License();
            }
            try
            {
                result = _license.GetStatus(licenseProduct, licenseVersion, out featurestatus);
            }
            catch (Exception)
            {
                featurestatus = FLEX_ERROR.StatusCheckFailed;
            }
            if (result != 0)
            {
                if (featurestatus == FLEX_ERROR.LM_NOERROR)
                {
  
                    // ok, we got some product in common.
                    licensed = true;
                }
            }
            return licensed;
        }


        /// <summary>
        /// Determines if a given program is licensed.
        /// </summary>
        /// <param name="product">The product.</param>
        /// <param name="version">The version.</param>
        /// <param name="featurestatus">The featurestatus.</param>
        /// <returns></returns>
        public virtual bool ProductIsLicensed(LicensedProduct product, string version, out FLEX_ERROR featurestatus)
        {
            // Products without a case here keep LM_NOFEATURE and are reported as unlicensed.
            bool licensed = false;
            featurestatus = FLEX_ERROR.LM_NOFEATURE;
            switch (product)
            {
                case LicensedProduct.RunTimeAuthoring:
                    // enterprise security update, includes C Sharp authoring also.
                    licensed = CheckLicense("Run-TimeAuth", version, out featurestatus);
                    break;
                case LicensedProduct.EVRALIXWorkbench:
                    // Workbench is installed
                    licensed = CheckLicense("EVRALIXWorkbench", version, out featurestatus);
                    break;
                case LicensedProduct.WorkbenchAPI:
                    // Both Workbench and junction box need to be licensed.
                    licensed = CheckLicense("EVRALIXWorkbench", version, out featurestatus) && CheckLicense("DSIWBAPI", version, out featurestatus);
                    break;
                case LicensedProduct.WBDataAdmin:
                    // Database update - can we update the structure?
                    licensed = CheckLicense("WBDataAdmin", version, out featurestatus);
                    break;
                case LicensedProduct.WorkbenchDatabase:
                    // Can we read the database?
                    licensed = CheckLicense("WorkbenchDatabase", version, out featurestatus);
                    break;
                case LicensedProduct.AtmlTestResults:
                    // allowed to use atml test results interface?
                    licensed = CheckLicense("ATMLTestResults", version, out featurestatus);
                    break;
                case LicensedProduct.PdelTestResults:
                    // allowed to use Pdel interface?
                    licensed = CheckLicense("PDELTestResults", version, out featurestatus);
                    break;
            }

            return licensed;
        }

        protected FLEX_ERROR _status = FLEX_ERROR.NotCheckedOut;

        protected License _license;
    }
}
