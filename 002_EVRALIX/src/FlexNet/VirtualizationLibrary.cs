/*
 * Asks the native library, through the shared CommonLibrary handle, whether the process runs in a
 * virtual machine. When the call reports failure, it throws VirtualizationLibraryException with
 * the description of the last major error.
 */
using System;
using System.Runtime.InteropServices;

namespace FlexNet
{
    internal partial class VirtualizationLibrary : FlexObject
    {
        #region Constructor

        public VirtualizationLibrary(CommonLibrary appLibrary) : base(appLibrary, null)
        {
            Handle = appLibrary.Handle;
        }

        #endregion

        #region IVirtualizationLibrary Members

        [LibraryImport("lmgract.dll")]
        [UnmanagedCallConv(CallConvs = [typeof(System.Runtime.CompilerServices.CallConvCdecl)])]
        private unsafe static partial uint flxActCommonVirtualStatusGet(IntPtr handle, out uint bVirtual);

        public bool GetVirtualMachineStatus()
        {
            // [in] handle, [out] state
            uint status;
            uint retVal = flxActCommonVirtualStatusGet(Handle, out status);

            // A zero return means the call failed and status is not used; otherwise any nonzero
            // status is read as running virtualized.
            if (retVal == 0)
                throw new VirtualizationLibraryException(CommonLibrary.GetDescriptionForEnum(AppLibrary.GetLastError().majorError));

            return status != 0;
        }

        #endregion
    }

    public class VirtualizationLibraryException : Exception
    {
        #region Constructors

        public VirtualizationLibraryException()
        {
        }

        public VirtualizationLibraryException(string message) : base(message)
        {
        }

        #endregion
    }
}
