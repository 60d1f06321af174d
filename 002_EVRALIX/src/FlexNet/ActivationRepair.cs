/*
 * Wraps a native activation-repair object from lmgract.dll so managed code can build, send and
 * answer repair requests. The constructor creates the native object and stores its handle, and
 * every later call acts on that one handle. Setters pass vendor data, a license specification and
 * a fulfillment id into it. A repair can then be sent directly, or a request string can be built
 * and a response string processed.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System;

namespace FlexNet;

// Activation Repair Client object 
internal partial class ActivationRepair : FlexObject
{
    /// <summary>
    /// The native delete function is handed to the base so that it is tied to the handle created
    /// here.
    /// </summary>
    public ActivationRepair(CommonLibrary appLibrary) :
        base(appLibrary, flxActAppRepairDelete) 
    {
        uint rc = flxActAppRepairCreate(AppLibrary.Handle, out Handle);

        // A zero return code means failure for every checked native call in this class, so the
        // library's last error text becomes the exception message.
        if (rc == 0)
        {
            throw new CreateActRepairException(appLibrary.GetLastErrorDescription());
        }
    }

    public void SetVendorData(string key, string value)
    {
        flxActAppRepairVendorDataSet(Handle, key, value);
    }

    public void SetProductLicenseSpecification(ProductLicenseSpecification prodLicenseSpec)
    {
        flxActAppRepairProdLicSpcSet(Handle, prodLicenseSpec.GetHandle());
    }

    public void SetFulfillmentId(string fulfillmentId)
    {
        flxActAppRepairFRIdSet(Handle, fulfillmentId);
    }

    // Connect to License Server to repair an activation
    // This is a blocking call
    public void SendActivationRepair()
    {
        uint rc = flxActAppRepairSend(Handle, out ActivationError error);

        if (rc == 0)
        {
            // Operations errors take their detail from a separate library call. Any other major
            // error is turned into text from its enum value.
            if (error.majorError == ActivationErrors.operationsError)
            {
                string operationsError = AppLibrary.GetLastOperationsErrorDescription();
                // If the library gives a null or empty description, a fixed message is used so the
                // exception never carries blank text.
                if (string.IsNullOrEmpty(operationsError))
                {
                    throw new SendActRepairException("Unknown Operations Error");
                }

                throw new SendActRepairException(operationsError);
            }

            throw new SendActRepairException(CommonLibrary.GetDescriptionForEnum(error.majorError));
        }
    }

    // Return true if the request is for a config file
    public bool ProcessResponse(string response)
    {
        uint rc = flxActAppRepairRespProcess(Handle, response, out uint isConfig);

        if (rc == 0)
        {
            throw new ProcessResponseException(AppLibrary.GetLastErrorDescription());
        }

        // Any nonzero flag counts as true; for example, 1 and 2 both return true and 0 returns
        // false.
        return (isConfig != 0);
    }

    // Create a request string.
    public string CreateRequest()
    {
        uint rc = flxActAppRepairReqSet(Handle, out IntPtr xmlString);

        if (rc == 0)
        {
            throw new CreateRequestException(AppLibrary.GetLastErrorDescription());
        }

        // The request text is read as a null-terminated ANSI string, while strings sent in are
        // marshalled as UTF-16. A zero pointer yields null, which is returned as an empty string.
        return Marshal.PtrToStringAnsi(xmlString) ?? string.Empty;
    }

    /// <summary>
    /// All imports use the cdecl convention. Return values of uint carry the zero-means-failure
    /// code, and the void imports report nothing back.
    /// </summary>
    [LibraryImport("lmgract.dll")]
    [UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    private static partial uint flxActAppRepairCreate(IntPtr handle, out IntPtr repairHandle);

    [LibraryImport("lmgract.dll", StringMarshalling = StringMarshalling.Utf16)]
    [UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    private static partial void flxActAppRepairVendorDataSet(IntPtr repairHandle, [MarshalAs(UnmanagedType.LPWStr)] string key, [MarshalAs(UnmanagedType.LPWStr)] string value);

    [LibraryImport("lmgract.dll")]
    [UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    private static partial uint flxActAppRepairSend(IntPtr repairHandle, out ActivationError error);

    [LibraryImport("lmgract.dll")]
    [UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    private static partial uint flxActAppRepairReqSet(IntPtr repairHandle, out IntPtr xmlString);

    [LibraryImport("lmgract.dll", StringMarshalling = StringMarshalling.Utf16)]
    [UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    private static partial uint flxActAppRepairRespProcess(IntPtr repairHandle, [MarshalAs(UnmanagedType.LPWStr)] string xmlString, out uint isConfig);

    [LibraryImport("lmgract.dll", StringMarshalling = StringMarshalling.Utf16)]
    [UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    private static partial void flxActAppRepairFRIdSet(IntPtr repairHandle, [MarshalAs(UnmanagedType.LPWStr)] string fulfillmentId);

    [LibraryImport("lmgract.dll")]
    [UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    private static partial void flxActAppRepairDelete(IntPtr repairHandle);

    [LibraryImport("lmgract.dll")]
    [UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    private static partial void flxActAppRepairProdLicSpcSet(IntPtr repairHandle, IntPtr prodLicenseSpec);
}

/// <summary>
/// Thrown when the native repair object cannot be created.
/// </summary>
public class CreateActRepairException : Exception 
{
    public CreateActRepairException() { }
    public CreateActRepairException(string message) : base(message) { }
}

/// <summary>
/// Thrown when sending a repair fails; the message is the operations error text or the description
/// of the major error.
/// </summary>
public class SendActRepairException : Exception 
{
    public SendActRepairException() { }
    public SendActRepairException(string message) : base(message) { }
}
