using System.Runtime.InteropServices;
using System.Xml.Schema;

namespace FlexNet
{
    /// <summary>
    /// Wrapper for the ActivationReturn class of the Activation API
    /// </summary>
    internal class ActivationReturn : FlexObject
    {
        #region Native entry points
        /// <summary>
        /// Passed to the base class as the release routine, so the native return handle is freed
        /// through this entry point rather than by managed code.
        /// </summary>
        [DllImport("lmgract.dll", CallingConvention = CallingConvention.Cdecl, ExactSpelling=true)]
        private static extern void flxActAppReturnDelete(
            IntPtr returnHandle);

        [DllImport("lmgract.dll", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true)]
        private static extern void flxActAppReturnProdLicSpcSet(
            IntPtr returnHandle, IntPtr prodLicenseSpec);

        /// <summary>
        /// Returns zero on failure; on success the new handle is written into the inherited Handle
        /// field.
        /// </summary>
        [DllImport("lmgract.dll", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true)]
        private static extern uint flxActAppReturnCreate(
            IntPtr handle, out IntPtr returnHandle);

        [DllImport("lmgract.dll", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true)]
        private static extern void flxActAppReturnVendorDataSet(
            IntPtr returnHandle,
            [MarshalAs(UnmanagedType.LPUTF8Str)] string key,
            [MarshalAs(UnmanagedType.LPUTF8Str)] string value);

        [DllImport("lmgract.dll", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true)]
        private static extern uint flxActAppReturnSend(
            IntPtr returnHandle, out ActivationError error);

        [DllImport("lmgract.dll", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true)]
        private static extern uint flxActAppReturnRespProcess(
            IntPtr returnHandle,
            [MarshalAs(UnmanagedType.LPUTF8Str)] string xmlString,
            out uint isConfig);

        /// <summary>
        /// On success xmlString points to a native string that is only read here and never freed by
        /// this class.
        /// </summary>
        [DllImport("lmgract.dll", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true)]
        private static extern uint flxActAppReturnReqSet(
            IntPtr returnHandle, out IntPtr xmlString);

        [DllImport("lmgract.dll", CallingConvention=CallingConvention.Cdecl, ExactSpelling=true)]
        private static extern void flxActAppReturnFRIdSet(
            IntPtr returnHandle,
            [MarshalAs(UnmanagedType.LPUTF8Str)] string fulfillmentId);
        #endregion Native entry points

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public ActivationReturn(CommonLibrary appLibrary) :
            base(appLibrary, flxActAppReturnDelete)
        {
            // A zero result means no handle was created, so the constructor throws and the object
            // is never usable; the message comes from the library's last error rather than from
            // the create call.
            if ( flxActAppReturnCreate(AppLibrary.Handle, out Handle) == 0)
            {
                //Couldn't create a ActReturn so throw CreateActReturnException
                throw new CreateActReturnException(appLibrary.GetLastErrorDescription());
            }
        }
        #endregion Constructor

        #region Setters
        /// <summary>
        /// Sets the application's data to be returned to the server
        /// </summary>
        /// <param name="key">Key for additional application data</param>
        /// <param name="value">Associated value for additional application data</param>
        public void SetVendorData(string key, string value)
        {
            // The key and value are marshalled as UTF-8 for the native call; no result is
            // returned, so a rejected pair goes unnoticed here.
            flxActAppReturnVendorDataSet(Handle, key, value);
        }

        /// <summary>
        /// Sets a description of the licenses to be managed by the Activation Service
        /// </summary>
        /// <param name="prodLicenseSpec">A reference to the license specification</param>
        public void SetProductLicenseSpecification(ProductLicenseSpecification prodLicenseSpec)
        {
            // Only the specification's handle crosses the boundary, so the specification object
            // must stay alive until the request has been built or sent.
            flxActAppReturnProdLicSpcSet(Handle, prodLicenseSpec.GetHandle());
        }

        /// <summary>
        /// A fulfillment id for the return
        /// </summary>
        /// <param name="fulfillmentId">the fulfillment id</param>
        public void SetFulfillmentId(string fulfillmentId)
        {
            flxActAppReturnFRIdSet(Handle, fulfillmentId);
        }
        #endregion Setters

        #region Methods
        /// <summary>
        /// Sends an ActivationReturn to the server 
        /// </summary>
        public  void SendActivationReturn()
        {
            // A zero result is the only failure signal; the error structure is inspected only in
            // that case.
            if ( flxActAppReturnSend (Handle, out ActivationError error) == 0)
            {
                // Operations errors carry their own description held by the library, while other
                // major errors map straight to an enum description.
                if (error.majorError == ActivationErrors.operationsError)
                {
                    string description = AppLibrary.GetLastOperationsErrorDescription();

                    // A missing or empty operations description still yields an exception, so a
                    // failed send never returns normally.
                    if (string.IsNullOrEmpty(description))
                    {
                        throw new SendActReturnException("Unknown Operations Error");
                    }
                    else
                    {
                        //Couldn't send the ActivationReturn, Operations couldn't handle it
                        throw new SendActReturnException(description);
                    }
                }
                else
                {
                    //a non-Operation error
                    throw new SendActReturnException(CommonLibrary.GetDescriptionForEnum(error.majorError));
                }

            }

        }
        /// <summary>
        /// Instructs the application to process a response previously obtained from Operations application
        /// </summary>
        /// <param name="response">a string with the response content</param>
        /// <returns>true if response used, false otherwise</returns>
        public bool ProcessResponse(string response)
        {
            // The response text is passed as UTF-8; a zero result throws before isConfig is read.
            if (flxActAppReturnRespProcess(Handle, response, out uint isConfig) == 0)
            {
                throw new ProcessResponseException(AppLibrary.GetLastErrorDescription());
            }

            // Any nonzero value from the native flag counts as true.
            return isConfig != 0;
        }

        /// <summary>
        /// Creates the request to submit to Operations
        /// </summary>
        /// <returns>a string with the request content</returns>
        public string CreateRequest()
        {
            // Builds the offline request that is later passed to the server by hand; the reply
            // goes back through ProcessResponse.
            if (flxActAppReturnReqSet(Handle, out IntPtr xmlString) == 0)
            {
                throw new CreateRequestException(AppLibrary.GetLastErrorDescription());
            }
            // The native text is read as ANSI even though inputs are sent as UTF-8; a null pointer
            // gives an empty string rather than null.
            string value = Marshal.PtrToStringAnsi(xmlString) ?? string.Empty;
            return value;
        }
        #endregion Methods

    }

    /// <summary>
    /// Exceptions when creating an ActivationReturn instance
    /// </summary>
    public class CreateActReturnException : Exception
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public CreateActReturnException()
        {
        }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message"></param>
        public CreateActReturnException(string message)
            : base(message)
        {
        }
    }
    /// <summary>
    /// Exception when sending the context to the server
    /// </summary>
    public class SendActReturnException : Exception
    {
        /// <summary>
        /// Default Constructor
        /// </summary>
        public SendActReturnException()
        {
        }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message"></param>
        public SendActReturnException(string message)
            : base(message)
        {
        }
    }
}
