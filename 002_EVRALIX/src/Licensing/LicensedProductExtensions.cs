/*
 * Maps each LicensedProduct value to the product name string that stands for it in the '.lic'
 * file, through one stateless switch.
 */
using EVRALIX.Enums;

namespace EVRALIX.Licensing
{
    public static class LicensedProductExtensions
    {
        /// <summary>
        /// Returns the specific product name in the '.lic' file aligning with the product.
        /// </summary>
        /// <param name="product"></param>
        /// <returns></returns>
        public static string ToProductLicenseString(this LicensedProduct product)
        {
            switch (product)
            {
                case LicensedProduct.RunTimeAuthoring:
                    return "Run-TimeAuthor";
                case LicensedProduct.EVRALIXWorkbench:
                    return "EVRALIXWorkbench";
                // WorkbenchAPI maps only to the single name DSIWBAPI; a string result cannot carry
                // the second EVRALIXWorkbench feature that ProductIsLicensed also checks for this
                // product.
                case LicensedProduct.WorkbenchAPI:
                    return "DSIWBAPI";
                case LicensedProduct.AtmlTestResults:
                    return "AtmlTestResults";
                case LicensedProduct.PdelTestResults:
                    return "PDELTestResults";
                case LicensedProduct.WBDataAdmin:
                    return "WBDataAdmin";
                case LicensedProduct.WorkbenchDatabase:
                    return "WorkbenchDatabase";
                case LicensedProduct.TestDRIVE:
                    return "TestDRIVE";
                case LicensedProduct.WBReports:
                    return "WBDataReports";
                case LicensedProduct.eXpressDesignViewer:
                    // Both this case and any value without its own case yield an empty string
                    // rather than throwing, so an empty result means no name is mapped.
                    return string.Empty; // presently not used.
                default:
                    return string.Empty;
            }
        }
    }
}
