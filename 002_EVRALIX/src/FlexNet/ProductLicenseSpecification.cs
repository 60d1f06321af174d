/*
 * Wraps one native product license specification handle and reads its fields through lmgract.dll
 * calls, turning returned ANSI string pointers into .NET strings and raw unsigned codes into
 * TrustFlags and FulfillmentTypes. Every getter calls the native library again on each use and
 * nothing is cached, so repeated calls such as those in ToString query the handle again. The
 * expiration field is read as text and split into two views: GetExpirationDate parses it, and
 * IsPermanent checks for the literal "permanent". ToString gathers all the getters into a framed,
 * multi-line report.
 */
using Avalonia.Logging;
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;

namespace FlexNet
{
    internal partial class ProductLicenseSpecification : FlexObject
    {
        #region "DLL Import's"

        /// <summary>
        /// Each string getter below returns a pointer to a null-terminated ANSI string, which the
        /// wrappers copy with Marshal.PtrToStringAnsi; a null pointer gives null there and becomes
        /// string.Empty through the ?? fallbacks.
        /// </summary>
        [LibraryImport("lmgract.dll")]
        [UnmanagedCallConv(CallConvs = [typeof(System.Runtime.CompilerServices.CallConvCdecl)])]
        private static partial IntPtr flxActCommonProdLicSpcFeatureLineGet(IntPtr prodLicenseSpecHandle);

        [LibraryImport("lmgract.dll")]
        [UnmanagedCallConv(CallConvs = [typeof(System.Runtime.CompilerServices.CallConvCdecl)])]
        private static partial IntPtr flxActCommonProdLicSpcFulfillmentIdGet(IntPtr prodLicenseSpecHandle);

        [LibraryImport("lmgract.dll")]
        [UnmanagedCallConv(CallConvs = [typeof(System.Runtime.CompilerServices.CallConvCdecl)])]
        private static partial uint flxActCommonProdLicSpcTrustFlagsGet(IntPtr prodLicenseSpecHandle);

        [LibraryImport("lmgract.dll")]
        [UnmanagedCallConv(CallConvs = [typeof(System.Runtime.CompilerServices.CallConvCdecl)])]
        private static partial uint flxActCommonProdLicSpcFulfillmentTypeGet(IntPtr prodLicenseSpecHandle);

        [LibraryImport("lmgract.dll")]
        [UnmanagedCallConv(CallConvs = [typeof(System.Runtime.CompilerServices.CallConvCdecl)])]
        private static partial IntPtr flxActCommonProdLicSpcProductIdGet(IntPtr prodLicenseSpecHandle);

        [LibraryImport("lmgract.dll")]
        [UnmanagedCallConv(CallConvs = [typeof(System.Runtime.CompilerServices.CallConvCdecl)])]
        private static partial IntPtr flxActCommonProdLicSpcEntitlementIdGet(IntPtr prodLicenseSpecHandle);

        [LibraryImport("lmgract.dll")]
        [UnmanagedCallConv(CallConvs = [typeof(System.Runtime.CompilerServices.CallConvCdecl)])]
        private static partial IntPtr flxActCommonProdLicSpcSuiteIdGet(IntPtr prodLicenseSpecHandle);

        [LibraryImport("lmgract.dll")]
        [UnmanagedCallConv(CallConvs = [typeof(System.Runtime.CompilerServices.CallConvCdecl)])]
        private static partial IntPtr flxActCommonProdLicSpcExpDateGet(IntPtr prodLicenseSpecHandle);

        [LibraryImport("lmgract.dll")]
        [UnmanagedCallConv(CallConvs = [typeof(System.Runtime.CompilerServices.CallConvCdecl)])]
        private static partial uint flxActCommonProdLicSpcIsDisabled(IntPtr prodLicenseSpecHandle);

        /// <summary>
        /// Unlike the other imports, this one passes a .NET string, marshalled as UTF-16, and the
        /// wrapper compares its result with 1.
        /// </summary>
        [LibraryImport("lmgract.dll", StringMarshalling = StringMarshalling.Utf16)]
        [UnmanagedCallConv(CallConvs = [typeof(System.Runtime.CompilerServices.CallConvCdecl)])]
        private static unsafe partial uint flxActCommonProdLicSpcPopulateFRFromServerTS(IntPtr prodLicenseSpecHandle, string LicenseServer);

        #endregion

        #region "Methods"

        /// <summary>
        /// Takes an existing handle rather than creating one; the base is given null and Handle is
        /// set afterwards, so every native call in this class acts on the handle passed here.
        /// </summary>
        public ProductLicenseSpecification(CommonLibrary appLibrary, IntPtr handle) : base(appLibrary, null)
        {
            this.Handle = handle;
        }

        public string GetFulfillmentId()
        {
            return Marshal.PtrToStringAnsi(flxActCommonProdLicSpcFulfillmentIdGet(this.Handle)) ?? string.Empty;
        }

        public string GetFeatureLines()
        {
            return Marshal.PtrToStringAnsi(flxActCommonProdLicSpcFeatureLineGet(this.Handle)) ?? string.Empty;
        }

        public TrustFlags GetTrustFlags()
        {
            return (TrustFlags)flxActCommonProdLicSpcTrustFlagsGet(this.Handle);
        }

        public FulfillmentTypes GetFulfillmentType()
        {
            return (FulfillmentTypes)flxActCommonProdLicSpcFulfillmentTypeGet(this.Handle);
        }

        public string GetProductId()
        {
            var str = Marshal.PtrToStringAnsi(flxActCommonProdLicSpcProductIdGet(this.Handle)) ?? string.Empty;

            if (string.IsNullOrEmpty(str))
            {
                return string.Empty;
            }

            return str;
        }

        public string GetEntitlementId()
        {
            return Marshal.PtrToStringAnsi(flxActCommonProdLicSpcEntitlementIdGet(this.Handle)) ?? string.Empty;
        }

        public string GetSuiteId()
        {
            return Marshal.PtrToStringAnsi(flxActCommonProdLicSpcSuiteIdGet(this.Handle)) ?? string.Empty;
        }

        public DateTime? GetExpirationDate()
        {
            var expStr = Marshal.PtrToStringAnsi(flxActCommonProdLicSpcExpDateGet(this.Handle)) ?? string.Empty;

            // A null, empty or "permanent" value all give null, so callers cannot tell them apart
            // from the result alone; IsPermanent separates the permanent case.
            if (string.IsNullOrEmpty(expStr) || expStr == "permanent")
            {
                return null;
            }

            // Parsing uses en-US date conventions, so the result does not depend on the machine
            // culture; text that does not parse makes DateTime.Parse throw FormatException, which
            // is not caught here.
            var fmt = new CultureInfo("en-US", false).DateTimeFormat;
            return DateTime.Parse(expStr, fmt);
        }

        public bool IsPermanent()
        {
            var expStr = Marshal.PtrToStringAnsi(flxActCommonProdLicSpcExpDateGet(this.Handle)) ?? string.Empty;
            // True only for the exact, case-sensitive text "permanent"; an empty expiration string
            // gives false.
            return (!string.IsNullOrEmpty(expStr) && (expStr == "permanent"));
        }

        public bool PopulateFRFromServerTS(string LicenseServer)
        {
            // Only a native return of exactly 1 counts as success; zero or any other value gives
            // false.
            return (flxActCommonProdLicSpcPopulateFRFromServerTS(this.Handle, LicenseServer) == 1);
        }

        public bool IsDisabled()
        {
            // Only a native return of exactly 1 means disabled; any other value is read as
            // enabled.
            return (flxActCommonProdLicSpcIsDisabled(this.Handle) == 1);
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.AppendLine("----------------------------------------------------------------------------------------------------------------------------------------");
            var trustFlags = GetTrustFlags();

            sb.Append("Trust Flags: ");

            // The trusted branch needs an exact match with fullyTrusted; any other combination of
            // bits falls to the else branch, which names each of the three trust bits that is not
            // set.
            if (trustFlags == TrustFlags.fullyTrusted)
            {
                sb.AppendLine("FULLY TRUSTED");
            }
            else
            {
                // trustCheck stays true until a name has been written, so a comma goes only
                // between names: with only the host and time bits missing, the list ends in HOST,
                // TIME. TIME is the last entry, so it does not need to reset the flag.
                var trustCheck = true;
                sb.Append("**BROKEN**");

                if ((trustFlags & TrustFlags.trustRestore) != TrustFlags.trustRestore)
                {
                    sb.Append("RESTORE");
                    trustCheck = false;
                }

                if ((trustFlags & TrustFlags.trustHost) != TrustFlags.trustHost)
                {
                    if (!trustCheck)
                    {
                        sb.Append(", ");
                    }
                    sb.Append("HOST");
                    trustCheck = false;
                }

                if ((trustFlags & TrustFlags.trustTime) != TrustFlags.trustTime)
                {
                    if (!trustCheck)
                    {
                        sb.Append(", ");
                    }
                    sb.Append("TIME");
                }
                sb.AppendLine();
            }

            var ffType = GetFulfillmentType();

            // Codes above 7 are shown as unknown so that GetDescriptionForEnum receives that
            // member instead of the raw code; for example, a native code of 9 prints the
            // description of unknown.
            if ((uint)ffType > 7)
            {
                ffType = FulfillmentTypes.unknown;
            }

            sb.AppendLine("Fulfillment Type: " + CommonLibrary.GetDescriptionForEnum(ffType).ToUpper());
            sb.AppendLine("Status: " + (this.IsDisabled() ? "**DISABLED**" : "ENABLED"));
            // Each ID getter is called twice, once for the empty test and once for the value, so
            // each of these lines makes two native calls; an empty result prints NONE.
            sb.AppendLine("Fulfillment ID: " + (!string.IsNullOrEmpty(this.GetFulfillmentId()) ? this.GetFulfillmentId() : "NONE"));
            sb.AppendLine("Entitlement ID: " + (!string.IsNullOrEmpty(this.GetEntitlementId()) ? this.GetEntitlementId() : "NONE"));
            sb.AppendLine("Product ID: " + (!string.IsNullOrEmpty(this.GetProductId()) ? this.GetProductId() : "NONE"));
            sb.AppendLine("Suite ID: " + (!string.IsNullOrEmpty(this.GetSuiteId()) ? this.GetSuiteId() : "NONE"));
            sb.Append("Expiration date: ");

            // Permanent is checked first because GetExpirationDate returns null for it; an empty
            // expiration string reaches the else branch and prints NONE. Dates are formatted
            // dd-MMM-yyyy, with month names from the current culture.
            if (this.IsPermanent())
            {
                sb.AppendLine("PERMANENT");
            }
            else
            {
                sb.AppendLine(this.GetExpirationDate()?.ToString("dd-MMM-yyyy") ?? "NONE");
            }

            sb.AppendLine("Feature line(s):");
            sb.AppendLine(!string.IsNullOrEmpty(this.GetFeatureLines()) ? this.GetFeatureLines() : "NONE");
            sb.AppendLine("----------------------------------------------------------------------------------------------------------------------------------------");
            return sb.ToString();
        }

        #endregion
    }
}
