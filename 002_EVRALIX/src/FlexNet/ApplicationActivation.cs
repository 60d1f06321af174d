/*
 * Wraps one native application-activation object from lmgract.dll and exposes its fields, request
 * creation, sending and response processing as managed calls. The constructor creates the native
 * object on the common library's handle, passes the native delete function to the base type and
 * keeps that library handle in appHandle. Getters read native string pointers with
 * Marshal.PtrToStringAnsi and return an empty string for a null pointer, while setters pass UTF-8
 * strings. A typical flow sets the product, activation id, expiration and duration, then either
 * sends the request directly or builds a request string with CreateRequest and later feeds the
 * reply to ProcessResponse. Every native call that reports failure is turned into a typed
 * exception carrying the library's last error description.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

#nullable enable

namespace FlexNet;

/// <summary>
/// Application activation
/// </summary>
// ReSharper disable once InconsistentNaming
internal partial class ApplicationActivation : FlexObject
{
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="appLibrary">Application Library</param>
    public ApplicationActivation(CommonLibrary appLibrary) : base(appLibrary, flxActAppActivationDelete)
    {
        // Create FlexNet application activation handle
        var retVal = flxActAppActivationCreate(appLibrary.Handle, out Handle);
        // A zero return means the native object was not created, so the constructor throws instead
        // of leaving an unusable instance; AppLibrary is already set here because the base
        // constructor runs first.
        if (retVal == CommonLibrary.FlexFalse)
            throw new CreateClientException(AppLibrary.GetLastErrorDescription());

        // The common library handle is kept apart from the activation Handle because
        // SendActivationRequest reads the product license specification through the library
        // handle, not through the activation object.
        appHandle = appLibrary.Handle;
    }

    /// <summary>
    /// Every entry point below is a cdecl export of lmgract.dll; the later group that takes strings
    /// marshals them as UTF-8.
    /// </summary>
    [LibraryImport("lmgract.dll")]
    [UnmanagedCallConv(CallConvs = new[] { typeof(System.Runtime.CompilerServices.CallConvCdecl) })]
    private static partial uint flxActAppActivationCreate(IntPtr handle, out IntPtr applicationActivation);

    [LibraryImport("lmgract.dll")]
    [UnmanagedCallConv(CallConvs = new[] { typeof(System.Runtime.CompilerServices.CallConvCdecl) })]
    private static partial void flxActAppActivationDelete(IntPtr applicationActivation);

    [LibraryImport("lmgract.dll")]
    [UnmanagedCallConv(CallConvs = new[] { typeof(System.Runtime.CompilerServices.CallConvCdecl) })]
    private static partial uint flxActAppActivationDurationGet(IntPtr applicationActivation);

    [LibraryImport("lmgract.dll")]
    [UnmanagedCallConv(CallConvs = new[] { typeof(System.Runtime.CompilerServices.CallConvCdecl) })]
    private static partial void flxActAppActivationDurationSet(IntPtr applicationActivation, ulong duration);

    [LibraryImport("lmgract.dll")]
    [UnmanagedCallConv(CallConvs = new[] { typeof(System.Runtime.CompilerServices.CallConvCdecl) })]
    private static partial IntPtr flxActAppActivationEntitlementIdGet(IntPtr applicationActivation);


    [LibraryImport("lmgract.dll")]
    [UnmanagedCallConv(CallConvs = new[] { typeof(System.Runtime.CompilerServices.CallConvCdecl) })]
    private static partial void flxActAppActivationEntitlementIdSet(IntPtr applicationActivation, [MarshalAs(UnmanagedType.LPArray), In, Out] byte[] entitlementId);

    [LibraryImport("lmgract.dll")]
    [UnmanagedCallConv(CallConvs = new[] { typeof(System.Runtime.CompilerServices.CallConvCdecl) })]
    private static partial IntPtr flxActAppActivationExpDateGet(IntPtr applicationActivation);

    [LibraryImport("lmgract.dll")]
    [UnmanagedCallConv(CallConvs = new[] { typeof(System.Runtime.CompilerServices.CallConvCdecl) })]
    private static partial IntPtr flxActAppActivationProductIdGet(IntPtr applicationActivation);

    [LibraryImport("lmgract.dll")]
    [UnmanagedCallConv(CallConvs = new[] { typeof(System.Runtime.CompilerServices.CallConvCdecl) })]
    private static partial uint flxActAppActivationReqSet(IntPtr applicationActivation, out IntPtr xmlString);

    [LibraryImport("lmgract.dll")]
    [UnmanagedCallConv(CallConvs = new[] { typeof(System.Runtime.CompilerServices.CallConvCdecl) })]
    private static partial uint flxActAppActivationSend(IntPtr applicationActivation, out ActivationError error);

    /// <summary>
    /// Although its parameter is named applicationActivation, this class calls it with appHandle,
    /// the common library handle, once a send has succeeded.
    /// </summary>
    [LibraryImport("lmgract.dll")]
    [UnmanagedCallConv(CallConvs = new[] { typeof(System.Runtime.CompilerServices.CallConvCdecl) })]
    private static partial uint flxActCommonRespProdLicSpcGet(IntPtr applicationActivation, out IntPtr prodLicenseSpecHandle);

    [LibraryImport("lmgract.dll", StringMarshalling = StringMarshalling.Utf8)]
    [UnmanagedCallConv(CallConvs = new[] { typeof(System.Runtime.CompilerServices.CallConvCdecl) })]
    private static partial void flxActAppActivationExpDateSet(IntPtr applicationActivation, string expirationDate);

    [LibraryImport("lmgract.dll", StringMarshalling = StringMarshalling.Utf8)]
    [UnmanagedCallConv(CallConvs = new[] { typeof(System.Runtime.CompilerServices.CallConvCdecl) })]
    private static partial void flxActAppActivationProductIdSet(IntPtr applicationActivation, string productId);

    [LibraryImport("lmgract.dll", StringMarshalling = StringMarshalling.Utf8)]
    [UnmanagedCallConv(CallConvs = new[] { typeof(System.Runtime.CompilerServices.CallConvCdecl) })]
    private static partial void flxActAppActivationVendorDataSet(IntPtr applicationActivation, string key, string value);

    [LibraryImport("lmgract.dll", StringMarshalling = StringMarshalling.Utf8)]
    [UnmanagedCallConv(CallConvs = new[] { typeof(System.Runtime.CompilerServices.CallConvCdecl) })]
    private static partial IntPtr flxActAppActivationVendorDataGet(IntPtr applicationActivation, string key);

    /// <summary>
    /// isConfig is written by the native side and turned into the bool result of ProcessResponse.
    /// </summary>
    [LibraryImport("lmgract.dll", StringMarshalling = StringMarshalling.Utf8)]
    [UnmanagedCallConv(CallConvs = new[] { typeof(System.Runtime.CompilerServices.CallConvCdecl) })]
    private static partial uint flxActAppActivationRespProcess(IntPtr applicationActivation, string xmlString, out uint isConfig);

    /// <summary>
    /// Get the duration
    /// </summary>
    /// <returns>duration</returns>
    public ulong GetDuration()
    {
        // The native getter returns a 32-bit uint, which is widened to the ulong this method
        // returns.
        return flxActAppActivationDurationGet(Handle);
    }

    /// <summary>
    /// Set the duration
    /// </summary>
    /// <param name="duration">duration</param>
    public void SetDuration(ulong duration)
    {
        flxActAppActivationDurationSet(Handle, duration);
    }

    /// <summary>
    /// Get the activation id
    /// </summary>
    /// <returns>activation id</returns>
    public string GetActivationId()
    {
        var entitlementPtr = flxActAppActivationEntitlementIdGet(Handle);
        // A null pointer from the native getter yields null here, which the next line maps to an
        // empty string.
        var entitlementId = Marshal.PtrToStringAnsi(entitlementPtr);
        return entitlementId ?? string.Empty;
    }

    /// <summary>
    /// Set the activation ID
    /// </summary>
    /// <param name="activationId">activation id</param>
    public void SetActivationId(string activationId)
    {
        // Convert the string to a null-terminated byte array
        var activationIdByteArray = Encoding.UTF8.GetBytes(activationId + "\0");
        // The byte array is marshalled as an in/out LPArray, so the native side receives the
        // buffer including the appended terminator rather than a marshalled string.
        flxActAppActivationEntitlementIdSet(Handle, activationIdByteArray);
    }

    /// <summary>
    /// Get the expiration date
    /// </summary>
    /// <returns>expiration date</returns>
    public string GetExpirationDate()
    {
        var expDatePtr = flxActAppActivationExpDateGet(Handle);
        var expDate = Marshal.PtrToStringAnsi(expDatePtr);
        return expDate ?? string.Empty;
    }

    /// <summary>
    /// Set the expiration date
    /// </summary>
    /// <param name="expirationDate">expiration date</param>
    public void SetExpirationDate(string expirationDate)
    {
        flxActAppActivationExpDateSet(Handle, expirationDate);
    }

    /// <summary>
    /// Get the product Id
    /// </summary>
    /// <returns>produt id</returns>
    public string GetProductId()
    {
        var productIdPtr = flxActAppActivationProductIdGet(Handle);
        var productId = Marshal.PtrToStringAnsi(productIdPtr);
        return productId ?? string.Empty;
    }

    /// <summary>
    /// Set the product Id
    /// </summary>
    /// <param name="productId">product id</param>
    public void SetProductId(string productId)
    {
        flxActAppActivationProductIdSet(Handle, productId);
    }

    /// <summary>
    /// Set vendor dictionary data to be returned to the vendor daemon during checkout.
    /// </summary>
    /// <param name="key">Key (max 34 chars)</param>
    /// <param name="value">Value (max 200 chars)</param>
    public void SetVendorData(string key, string value)
    {
        flxActAppActivationVendorDataSet(Handle, key, value);
    }

    /// <summary>
    /// Get vendor dictionary data returned from vendor daemon after checkout.
    /// </summary>
    /// <param name="key">Key to lookup</param>
    public string GetVendorData(string key)
    {
        var valuePtr = flxActAppActivationVendorDataGet(Handle, key);
        var value = Marshal.PtrToStringAnsi(valuePtr);
        return value ?? string.Empty;
    }

    /// <summary>
    /// Create activation request string
    /// </summary>
    public string CreateRequest()
    {
        // On success xmlString points to the request text built from the values set so far; it is
        // read once as an ANSI string.
        var retVal = flxActAppActivationReqSet(Handle, out var xmlString);
        if (retVal == CommonLibrary.FlexFalse)
            throw new CreateRequestException(AppLibrary.GetLastErrorDescription());

        var requestString = Marshal.PtrToStringAnsi(xmlString);
        return requestString ?? string.Empty;
    }

    /// <summary>
    /// Send request
    /// </summary>
    public string SendActivationRequest()
    {
        var retVal = flxActAppActivationSend(Handle, out var error);
        if (retVal == CommonLibrary.FlexFalse)
        {
            // The error returned by the failed send is replaced with the library's last error so
            // the message below reflects the handle's current error state.
            error = AppLibrary.GetLastError();
            // Operations errors carry their own text, which is preferred; if that text is empty
            // the fixed message Unknown Operations Error is thrown, and any other major error uses
            // the description of its enum value.
            if (error.majorError == ActivationErrors.operationsError)
            {
                var errorString = AppLibrary.GetLastOperationsErrorDescription();
                if (String.IsNullOrEmpty(errorString))
                    throw new SendRequestException("Unknown Operations Error");

                throw new SendRequestException(errorString);
            }
            else
                throw new SendRequestException(CommonLibrary.GetDescriptionForEnum(error.majorError));
        }

        // Only reached after a successful send, when the product license specification is expected
        // to be available on the library handle.
        IntPtr productHandle = GetProductHandle(appHandle);
        var prodLicenseSpecHandle = new ProductLicenseSpecification(AppLibrary, productHandle);
        var prodID = prodLicenseSpecHandle.GetProductId();
        var fullfilID = prodLicenseSpecHandle.GetFulfillmentId();
        // Two spaces separate each label and value, so product P1 with fulfillment F1 gives
        // "ProductID -  P1  FulfillmentID -  F1".
        return "ProductID -  " + prodID + "  FulfillmentID -  " + fullfilID;
    }

    /// <summary>
    /// The parameter name hides the inherited Handle, so the native call uses whatever handle is
    /// passed in; SendActivationRequest passes appHandle, and a failure is reported as a
    /// SendRequestException.
    /// </summary>
    public IntPtr GetProductHandle(IntPtr Handle)
    {
        var retVal = flxActCommonRespProdLicSpcGet(Handle, out var prodLicenseSpec);
        if (retVal == CommonLibrary.FlexFalse)
            throw new SendRequestException(CommonLibrary.GetDescriptionForEnum(AppLibrary.GetLastError().majorError));

        return prodLicenseSpec;
    }

    /// <summary>
    /// Process response
    /// </summary>
    /// <param name="response">Response</param>
    public bool ProcessResponse(string response)
    {
        // The response string is passed as UTF-8, and a zero return throws
        // ProcessResponseException with the last error description.
        var retVal = flxActAppActivationRespProcess(Handle, response, out var isConfig);
        if (retVal == CommonLibrary.FlexFalse)
            throw new ProcessResponseException(AppLibrary.GetLastErrorDescription());


        // Any nonzero isConfig gives true, so 1 returns true and 0 returns false.
        return isConfig != 0;
    }

    private readonly IntPtr appHandle;
}
