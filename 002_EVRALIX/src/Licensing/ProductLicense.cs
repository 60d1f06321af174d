using System;
using FlexNet;

namespace EVRALIX.Licensing
{
    public static class ProductLicense
    {
        private static readonly string ATMLLicenseProduct = "ATMLTestResults";
        private static readonly string PDELLicenseProduct = "PDELTestResults";

        /// <summary>
        /// Contact the server dameon and get a check out of the license.
        /// All features are checked to verify if a license is available.  Once it is, it's license key
        /// is checked out and ready for use.
        /// </summary>
        /// <param name="licenseProduct">The license product.</param>
        /// <param name="licenseVersion">The license version.</param>
        /// <returns></returns>
        private static bool CheckLicense(string licenseProduct, string licenseVersion)
        {
            bool licensed = false;

            try
            {
                // A new License is made for every call, and no state is kept between checks.
                License license = new License();
                // This only queries status and never checks out. Any exception means the product
                // is unlicensed.
                licensed = (license.GetStatus(licenseProduct, licenseVersion, out var featurestatus) != 0) && featurestatus == FLEX_ERROR.LM_NOERROR;
            }
            catch
            {
            }

            return licensed;
        }

        /// <summary>
        /// Contact the server dameon and get a check out of the license.
        /// All features are checked to verify if a license is available.  Once it is, it's license key
        /// is checked out and ready for use.
        /// </summary>
        /// <param name="licenseProduct">The license product.</param>
        /// <param name="licenseVersion">The license version.</param>
        /// <param name="isLicensed">Whether the feature was checked out.</param>
        /// <returns></returns>
        private static FLEX_ERROR CheckFlexNetFeatureLicense(string licenseProduct, string licenseVersion, out bool isLicensed)
        {
            // Requests one seat. Exceptions are reported as APICALL_FAILED together with
            // isLicensed false.
            FLEX_ERROR licenseError;
            try
            {
                licenseError = FlexNet.Feature.CheckOut(licenseProduct, licenseVersion, 1);
                if (licenseError == FLEX_ERROR.LM_NOERROR)
                    isLicensed = true;
                else
                    isLicensed = false;
            }
            catch (Exception ex)
            {
                string msg = ex.Message;
                isLicensed = false;
                return FLEX_ERROR.APICALL_FAILED;
            }
            return licenseError;
        }


        /// <summary>
        /// Determines if a given program is licensed.
        /// </summary>
        /// <param name="product">The product.</param>
        /// <param name="version">The version.</param>
        /// <returns></returns>
        public static bool ProductIsLicensed(LicensedProduct product, string version)
        {
            bool licensed = false;
            switch (product)
            {
                case LicensedProduct.RunTimeAuthoring:
                    // enterprise security update, includes C Sharp authoring also.
                    licensed = CheckLicense("Run-TimeAuth", version);
                    break;
                case LicensedProduct.EVRALIXWorkbench:
                    // Workbench is installed
                    licensed = CheckLicense("EVRALIXWorkbench", version);
                    break;
                case LicensedProduct.WorkbenchAPI:
                    // Both Workbench and junction box need to be licensed.
                    licensed = CheckLicense("EVRALIXWorkbench", version) && CheckLicense("DSIWBAPI", version);
                    break;
                case LicensedProduct.WBDataAdmin:
                    // Database update - can we update the structure?
                    licensed = CheckLicense("WBDataAdmin", version);
                    break;
                case LicensedProduct.WorkbenchDatabase:
                    // Can we read the database?
                    licensed = CheckLicense("WorkbenchDatabase", version);
                    break;
                case LicensedProduct.AtmlTestResults:
                    // allowed to use atml test results interface?
                    licensed = CheckLicense(ATMLLicenseProduct, version);
                    break;
                case LicensedProduct.PdelTestResults:
                    // allowed to use Pdel interface?
                    licensed = CheckLicense(PDELLicenseProduct, version);
                    break;
            }

            return licensed;
        }

        /// <summary>
        /// Determines if a product is licensed or not
        /// </summary>
        /// <param name="product"></param>
        /// <param name="status"></param>
        /// <returns></returns>
        public static bool CheckFlexNetFeatureLicensed(LicensedProduct product, string version, out FLEX_ERROR status)
        {
            bool licensed = false;
            status = FLEX_ERROR.NotCheckedOut;
            switch (product)
            {
                case LicensedProduct.RunTimeAuthoring:
                    // enterprise security update, includes C Sharp authoring also.
                    status = CheckFlexNetFeatureLicense("Run-TimeAuth", version, out licensed);
                    break;
                case LicensedProduct.EVRALIXWorkbench:
                    // Workbench is installed
                    status = CheckFlexNetFeatureLicense("EVRALIXWorkbench", version, out licensed);
                    break;
                case LicensedProduct.WorkbenchAPI:
                    // Both Workbench and junction box need to be licensed.
                    status = CheckFlexNetFeatureLicense("EVRALIXWorkbench", version, out licensed);
                    if (status == FLEX_ERROR.LM_NOERROR && licensed)
                    {
                        status = CheckFlexNetFeatureLicense("DSIWBAPI", version, out licensed);
                    }
                    break;
                case LicensedProduct.WBDataAdmin:
                    // Database update - can we update the structure?
                    status = CheckFlexNetFeatureLicense("WBDataAdmin", version, out licensed);
                    break;
                case LicensedProduct.WorkbenchDatabase:
                    // Can we read the database?
                    status = CheckFlexNetFeatureLicense("WorkbenchDatabase", version, out licensed);
                    break;
                case LicensedProduct.AtmlTestResults:
                    // allowed to use atml test results interface?
                    status = CheckFlexNetFeatureLicense(ATMLLicenseProduct, version, out licensed);
                    break;
                case LicensedProduct.PdelTestResults:
                    // allowed to use Pdel interface?
                    status = CheckFlexNetFeatureLicense(PDELLicenseProduct, version, out licensed);
                    break;
            }

            return licensed;
        }
    }
}
