using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;

#nullable enable

namespace FlexNet;

/// <summary>
/// Common Library
/// </summary>
internal partial class CommonLibrary : IDisposable
{
    // Status callback delegate
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate uint StatusCallback(nint userData, uint oldStatus, uint newStatus);

    /// <summary>
    /// Initialize the common library
    /// </summary>
    public static void InitializeLibrary()
    {
        // Both "already loaded" and "success" count as success, so calling this more than once is
        // harmless. Any other result throws with its enum description.
        var result = flxActCommonLibraryInit(null);

        switch (result)
        {
            case InitReturnValues.alreadyLoaded:
            case InitReturnValues.success:
                return;
            default:
                throw new InitException(GetDescriptionForEnum(result));
        }
    }

    /// <summary>
    /// Create an application library
    /// </summary>
    public static CommonLibrary CreateApplicationLibrary()
    {
        // The library must be initialized before a handle can be opened, so the order of these two
        // steps matters.
        CommonLibrary commonLibrary = new CommonLibrary();

        InitializeLibrary();

        commonLibrary.OpenHandle(ActivationModes.application);
        return commonLibrary;
    }

    /// <summary>
    /// Open Handle
    /// </summary>
    /// <param name="activationMode">Activation mode</param>
    public void OpenHandle(ActivationModes activationMode)
    {
        // No handle exists yet to query for the last error, so the error comes from the out
        // parameter of the open call itself.
        var retVal = flxActCommonHandleOpen(out var handle, activationMode, out var error);
        if (retVal == FlexFalse)
            throw new OpenHandleException(GetDescriptionForEnum(error.majorError));
        // Handle is set only after the open succeeds. If it fails, Handle keeps its previous
        // value.
        Handle = handle;
    }

    /// <summary>
    /// Close Handle
    /// </summary>
    public void CloseHandle()
    {
        var retVal = flxActCommonHandleClose(Handle);
        // Any value other than 1 counts as failure here, which is stricter than the checks
        // elsewhere that look only for 0. Handle is not reset to zero afterwards.
        if (retVal != FlexTrue)
            throw new CloseHandleException("Failed to close activation handle.");
    }

    /// <summary>
    /// Common library cleanup
    /// </summary>
    public static void Cleanup()
    {
        flxActCommonLibraryCleanup();
    }

    /// <summary>
    /// Get FR licenses from server
    /// </summary>
    /// <param name="EntitlementID">Entitlement ID</param>
    /// <param name="ProductID">Product ID</param>
    /// <param name="LicenseServer">License server</param>
    /// <param name="TrustedFRCount">Trusted FR Count</param>
    /// <param name="TotalFRCount">Total FR Count</param>
    public uint GetFRCountFromServerTS(string EntitlementID, string ProductID, string LicenseServer, ref uint TrustedFRCount, ref uint TotalFRCount)
    {
        // The ref arguments are passed as out, so whatever values the caller puts in are ignored
        // and overwritten. Whenever this method returns normally, it returns FlexTrue.
        uint Retval = flxActCommonGetFRCountFromServerTS(Handle, EntitlementID, ProductID, LicenseServer, out TrustedFRCount, out TotalFRCount);
        if (Retval != FlexTrue)
            throw new GetFRCountFromServerTSException(GetLastErrorDescription());
        return Retval;
    }

    /// <summary>
    /// Get last activation error
    /// </summary>
    public ActivationError GetLastError()
    {
        flxActCommonHandleGetError(Handle, out var error);
        return error;
    }

    /// <summary>
    /// Get last error desription
    /// </summary>
    public string GetLastErrorDescription()
    {
        var error = GetLastError();
        return GetDescriptionForEnum(error.majorError);
    }

    /// <summary>
    /// Get last operations error description
    /// </summary>
    public string GetLastOperationsErrorDescription()
    {
        var retVal = flxActCommonHandleGetLastOpsErrorString(Handle);
        var errorString = Marshal.PtrToStringAnsi(retVal);
        return errorString ?? string.Empty;
    }

    /// <summary>
    /// Get description for enum
    /// </summary>
    /// <param name="value">enum value</param>
    public static string GetDescriptionForEnum(Enum value)
    {
        // A value that has no named enum member gets no field match, so the result is "Unknown
        // Error". For example, an undefined numeric value such as 999 has ToString "999", which
        // names no field.
        var fieldInfo = value.GetType().GetField(value.ToString());
        if (fieldInfo == null)
            return "Unknown Error";

        var attributes = (DescriptionAttribute[])fieldInfo.GetCustomAttributes(typeof(DescriptionAttribute), false);

        // If a member has no Description attribute, its name is used as the text.
        return attributes.Length > 0
            ? attributes[0].Description
            : value.ToString();
    }

    /// <summary>
    /// Set activation server
    /// </summary>
    /// <param name="serverAddress">Server address</param>
    public void SetActivationServer(string serverAddress)
    {
        var retVal = flxActCommonHandleSetRemoteServer(Handle, serverAddress);
        if (retVal == FlexFalse)
            throw new SetServerException(GetLastErrorDescription());
    }

    /// <summary>
    /// Get activation server
    /// </summary>
    public string GetActivationServer()
    {
        var retVal = flxActCommonHandleGetRemoteServer(Handle);
        var serverAddress = Marshal.PtrToStringAnsi(retVal);
        return serverAddress ?? string.Empty;
    }

    /// <summary>
    /// Set communication type
    /// </summary>
    /// <param name="communicationType">Communication type</param>
    public void SetCommunicationType(CommunicationTypes communicationType)
    {
        var retVal = flxActCommonHandleSetCommType(Handle, communicationType);
        if (retVal == FlexFalse)
            throw new SetCommunicationTypeException(GetLastErrorDescription());
    }

    /// <summary>
    /// Get communication type
    /// </summary>
    public CommunicationTypes GetCommunicationType()
    {
        var retVal = flxActCommonHandleGetCommType(Handle);
        return retVal;
    }

    /// <summary>
    /// Set status callback
    /// </summary>
    /// <param name="callback">
    /// The status callback method, or NULL. Set callerData to an optional pointer to your own context structure.
    /// </param>
    /// <param name="callerData">
    /// This pointer you supply will be passed to the status callback when it is called, or NULL. 
    /// </param>
    public void SetStatusCallback(StatusCallback callback, nint callerData)
    {
        // The native side keeps only a function pointer, so the caller must keep the delegate
        // referenced for as long as callbacks can arrive.
        var retVal = flxActCommonHandleSetStatusCallback(Handle, callback, callerData);
        if (retVal == FlexFalse)
            throw new SetCallbackException(GetLastErrorDescription());
    }

    /// <summary>
    /// Set proxy
    /// </summary>
    /// <param name="host">Host</param>
    /// <param name="port">Port</param>
    /// <param name="userName">User Name</param>
    /// <param name="password">Password</param>
    public void SetProxy(string host, int port, string userName, string password)
    {
        var retVal = flxActCommonHandleSetProxyDetails(Handle, (ulong)port, host, userName, password);
        if (retVal == FlexFalse)
            throw new SetProxyException(GetLastErrorDescription());
    }

    /// <summary>
    /// Helper function to write to log
    /// </summary>
    /// <param name="message">Message to write</param>
    public static void WriteToEventLog(string message)
    {
        // If there is no entry assembly, or it carries no product attribute, the source falls back
        // to "FlexNet".
        string sSource = ProductName();

        if (string.IsNullOrEmpty(sSource))
            sSource = "FlexNet";

        // Create message and write to log
        Trace.TraceInformation("[{0}] {1}", sSource, message);
    }

    /// <summary>
    /// Get product name
    /// </summary>
    public static string ProductName()
    {
        // The entry assembly can be null, for example when the process was not started from a
        // managed executable, so that case returns an empty string.
        var assembly = Assembly.GetEntryAssembly();
        if (assembly == null)
            return string.Empty;

        var attributes = assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false);
        if (attributes == null || attributes.Length == 0)
            return string.Empty;

        return (attributes[0] as AssemblyProductAttribute)?.Product ?? string.Empty;
    }

    /// <summary>
    /// Get company name
    /// </summary>
    public static string CompanyName()
    {
        // This reads the company attribute of the assembly that contains this code, not the entry
        // assembly that ProductName uses.
        var assembly = Assembly.GetExecutingAssembly();
        if (assembly == null)
            return string.Empty;

        var attributes = assembly.GetCustomAttributes(typeof(AssemblyCompanyAttribute), false);
        if (attributes == null || attributes.Length == 0)
            return string.Empty;

        return (attributes[0] as AssemblyCompanyAttribute)?.Company ?? string.Empty;
    }

#nullable disable
    [LibraryImport("lmgract.dll")]
    [UnmanagedCallConv(CallConvs = new[] { typeof(System.Runtime.CompilerServices.CallConvCdecl) })]
    private static partial uint flxActCommonHandleOpen(out IntPtr handle, ActivationModes mode, out ActivationError error);

    [LibraryImport("lmgract.dll")]
    [UnmanagedCallConv(CallConvs = new[] { typeof(System.Runtime.CompilerServices.CallConvCdecl) })]
    private static partial uint flxActCommonHandleClose(IntPtr handle);

    [LibraryImport("lmgract.dll")]
    [UnmanagedCallConv(CallConvs = new[] { typeof(System.Runtime.CompilerServices.CallConvCdecl) })]
    private static partial void flxActCommonLibraryCleanup();

    [LibraryImport("lmgract.dll")]
    [UnmanagedCallConv(CallConvs = new[] { typeof(System.Runtime.CompilerServices.CallConvCdecl) })]
    private static partial void flxActCommonHandleGetError(IntPtr handle, out ActivationError error);

    [LibraryImport("lmgract.dll")]
    [UnmanagedCallConv(CallConvs = new[] { typeof(System.Runtime.CompilerServices.CallConvCdecl) })]
    private static partial IntPtr flxActCommonHandleGetRemoteServer(IntPtr handle);

    [LibraryImport("lmgract.dll")]
    [UnmanagedCallConv(CallConvs = new[] { typeof(System.Runtime.CompilerServices.CallConvCdecl) })]
    private static partial uint flxActCommonHandleSetCommType(IntPtr handle, CommunicationTypes communicationType);

    [LibraryImport("lmgract.dll")]
    [UnmanagedCallConv(CallConvs = new[] { typeof(System.Runtime.CompilerServices.CallConvCdecl) })]
    private static partial CommunicationTypes flxActCommonHandleGetCommType(IntPtr handle);

    [LibraryImport("lmgract.dll")]
    [UnmanagedCallConv(CallConvs = new[] { typeof(System.Runtime.CompilerServices.CallConvCdecl) })]
    private static partial IntPtr flxActCommonHandleGetLastOpsErrorString(IntPtr handle);

    [LibraryImport("lmgract.dll")]
    [UnmanagedCallConv(CallConvs = new[] { typeof(System.Runtime.CompilerServices.CallConvCdecl) })]
    private static partial uint flxActCommonHandleSetStatusCallback(IntPtr handle, StatusCallback callback, nint callerData);

    [LibraryImport("lmgract.dll", StringMarshalling = StringMarshalling.Utf8)]
    [UnmanagedCallConv(CallConvs = new[] { typeof(System.Runtime.CompilerServices.CallConvCdecl) })]
    private static partial InitReturnValues flxActCommonLibraryInit(string? libraryPath);

    [LibraryImport("lmgract.dll", StringMarshalling = StringMarshalling.Utf8)]
    [UnmanagedCallConv(CallConvs = new[] { typeof(System.Runtime.CompilerServices.CallConvCdecl) })]
    private static partial uint flxActCommonGetFRCountFromServerTS(IntPtr handle, string entitlementId, string productId, string licenseServer, out uint trustedFRCount, out uint totalFRCount);

    [LibraryImport("lmgract.dll", StringMarshalling = StringMarshalling.Utf8)]
    [UnmanagedCallConv(CallConvs = new[] { typeof(System.Runtime.CompilerServices.CallConvCdecl) })]
    private static partial uint flxActCommonHandleSetRemoteServer(IntPtr handle, string serverAddress);

    [LibraryImport("lmgract.dll", StringMarshalling = StringMarshalling.Utf8)]
    [UnmanagedCallConv(CallConvs = new[] { typeof(System.Runtime.CompilerServices.CallConvCdecl) })]
    private static partial uint flxActCommonHandleSetProxyDetails(IntPtr handle, ulong port, string host, string userName, string password);
#nullable enable

    #region IDisposable Support
    public void Dispose()
    {
        // The finalizer is suppressed only after the native handle and library have been released.
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    private void Dispose(bool disposing)
    {
        // A second call to Dispose does nothing, so the handle is closed and Cleanup runs at most
        // once.
        if (disposed) return;

        // On the finalizer path (disposing is false), neither the handle nor the library is
        // released. Only the disposed flag is set.
        if (disposing)
        {
            // If the handle is non-null the handle destructor hasn't been called yet.
            // This test ensures that the handle is closed even if the finalizer hasn't been called.
            if (Handle != IntPtr.Zero)
                CloseHandle();

            // Cleanup the FNP common library.
            // We need to make sure that all the handles have been closed at this point
            Cleanup();
        }

        disposed = true;
    }
    #endregion

    public IntPtr Handle { get => _handle; set => _handle = value; }
    /// <summary>
    /// Destructor
    /// </summary>
    ~CommonLibrary()
    {
        Dispose(false);
    }

    /// <summary>
    /// Constructor
    /// </summary>
    public CommonLibrary()
    { }

    /// <summary>
    /// Native calls return 0 for failure and 1 for success. Checks against FlexFalse treat any
    /// nonzero value as success.
    /// </summary>
    internal const uint FlexFalse = 0;
    internal const uint FlexTrue = 1;

    private IntPtr _handle = IntPtr.Zero;
    private bool disposed;
}

/// <summary>
/// Exceptions
/// </summary>
public class CommonLibraryException : Exception
{
    public CommonLibraryException() : base()
    { }

    public CommonLibraryException(string message) : base(message)
    { }
}

/// <summary>
/// Exceptions for the common library derive from CommonLibraryException, so one catch covers init,
/// open, close and FR-count failures.
/// </summary>
public class InitException : CommonLibraryException
{
    public InitException() : base() { }
    public InitException(string message) : base(message) { }
}

public class OpenHandleException : CommonLibraryException
{
    public OpenHandleException() : base() { }
    public OpenHandleException(string message) : base(message) { }
}

public class CloseHandleException : CommonLibraryException
{
    public CloseHandleException() : base() { }
    public CloseHandleException(string message) : base(message) { }
}

public class GetFRCountFromServerTSException : CommonLibraryException
{
    public GetFRCountFromServerTSException() : base() { }
    public GetFRCountFromServerTSException(string message) : base(message) { }
}
