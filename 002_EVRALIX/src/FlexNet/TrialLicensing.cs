/*
 * Wraps three lmgract.dll calls that repair local trusted storage and add ASR data, either from an
 * in-memory string or from a path. A zero native return becomes an ActivateTrialLicException whose
 * message is the description of the library's last major error.
 */
using Avalonia;
using System;
using System.Runtime.InteropServices;

namespace FlexNet
{
    internal partial class TrialLicensing : FlexObject
    {
        #region "DLL Imports"

        [LibraryImport("lmgract.dll")]
        [UnmanagedCallConv(CallConvs = [typeof(System.Runtime.CompilerServices.CallConvCdecl)])]
        private static partial uint flxActCommonRepairLocalTrustedStorage(IntPtr handle);

        [LibraryImport("lmgract.dll", StringMarshalling = StringMarshalling.Utf8)]
        [UnmanagedCallConv(CallConvs = [typeof(System.Runtime.CompilerServices.CallConvCdecl)])]
        private static partial uint flxActCommonLicSpcAddASRFromBuffer(IntPtr handle, string ASRString);

        [LibraryImport("lmgract.dll", StringMarshalling = StringMarshalling.Utf8)]
        [UnmanagedCallConv(CallConvs = [typeof(System.Runtime.CompilerServices.CallConvCdecl)])]
        private static partial uint flxActCommonLicSpcAddASRs(IntPtr handle, string ASRPath);

        #endregion

        #region "Methods"

        /// <summary>
        /// Reuses the CommonLibrary handle as this object's Handle rather than opening a new one.
        /// </summary>
        public TrialLicensing(CommonLibrary appLibrary) : base(appLibrary, null)
        {
            Handle = appLibrary.Handle;
        }

        /// <summary>
        /// The Handle parameter hides the Handle property, so the native call acts on the caller's
        /// argument, not on the stored library handle. Returns true or throws; it never returns
        /// false.
        /// </summary>
        public bool RepairLocalTrustedStorage(IntPtr Handle)
        {
            if (flxActCommonRepairLocalTrustedStorage(Handle) == 0)
            {
                throw new ActivateTrialLicException(CommonLibrary.GetDescriptionForEnum(AppLibrary.GetLastError().majorError));
            }

            return true;
        }

        /// <summary>
        /// The ASR text is marshalled as UTF-8; a zero return throws with the last error read from
        /// AppLibrary, so that error must still be current when this runs.
        /// </summary>
        public void AddASRFromBuffer(IntPtr Handle, string ASRString)
        {
            if (flxActCommonLicSpcAddASRFromBuffer(Handle, ASRString) == 0)
            {
                throw new ActivateTrialLicException(CommonLibrary.GetDescriptionForEnum(AppLibrary.GetLastError().majorError));
            }
        }

        /// <summary>
        /// Same contract as AddASRFromBuffer, but the UTF-8 string is passed to the native call as
        /// a path instead of as ASR content.
        /// </summary>
        public void AddASR(IntPtr Handle, string ASRPath)
        {
            if (flxActCommonLicSpcAddASRs(Handle, ASRPath) == 0)
            {
                throw new ActivateTrialLicException(CommonLibrary.GetDescriptionForEnum(AppLibrary.GetLastError().majorError));
            }
        }

        #endregion
    }

    /// <summary>
    /// Carries the error description produced by the TrialLicensing wrappers when a native call
    /// returns zero.
    /// </summary>
    public class ActivateTrialLicException : Exception
    {
        #region Construtor

        public ActivateTrialLicException()
        {
        }

        public ActivateTrialLicException(string message) : base(message)
        {
        }

        #endregion
    }
}
