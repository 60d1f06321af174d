using EVRALIX.Licensing;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.Metrics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using static FlexNet.Feature;



namespace FlexNet
{
  public class SetServerException : CommonLibraryException
  {
    public SetServerException() : base() { }
    public SetServerException(string message) : base(message) { }
  }
  public class SetCommunicationTypeException : CommonLibraryException
  {
    public SetCommunicationTypeException() : base() { }
    public SetCommunicationTypeException(string message) : base(message) { }
  }
  public class SetCallbackException : CommonLibraryException
  {
    public SetCallbackException() : base() { }
    public SetCallbackException(string message) : base(message) { }
  }
  public class SetProxyException : CommonLibraryException
  {
    public SetProxyException() : base() { }
    public SetProxyException(string message) : base(message) { }
  }

  public partial class Feature
  {

    public const string DefaultVersion = "1.0";
    public const int DefaultQuantity = 1;
    /// <summary>
    /// Member values are the raw native return codes, because the imports below return this enum
    /// directly. Renumbering a member misreads the native result. Each Description text becomes the
    /// APIError message.
    /// </summary>
    public enum ReturnValues
    {
      [Description("Success")]
      success = 0,
      // Error in rointine
      [Description("Routine failed")]
      failed = 3,
      // Invalid job handle
      [Description("Invalid job handle")]
      jobhandleNull = 4,
      // Null pointer
      [Description("Null pointer")]
      pointerNull = 5,
      // Invalid Daemon
      [Description("Invalid daemon")]
      invalidDaemon = 6,
    }

    /// <summary>
    /// Thrown when there is a error in API level
    /// </summary>
    public class APIError : Exception
    {
      public APIError() : base() { }
      public APIError(string message) : base(message) { }
    }
    // Imports

    #region Get Host Info

    /// <summary>
    /// Find flexid from license file header.
    /// </summary>
    /// <returns>flexid if successful, null otherwise</returns>
    [DllImport("DSILICLB.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FNP_GetFlexID", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = false)]
    private static extern IntPtr FNP_GetFlexID();

    /// <summary>
    /// Wrapper of FNP_GetFlexID
    /// </summary>
    /// <returns>Flex ID string, or "Invalid Handle" if unsuccessful </returns>
    public static string? GetFlexID()
    {
      // A null pointer is mapped to the literal "Invalid Handle" rather than null, so callers
      // cannot test for null to detect failure. PtrToStringAnsi copies the text, and the native
      // buffer is not freed here.
      var Ptr = FNP_GetFlexID();
      if (Ptr == IntPtr.Zero)
      {
        return "Invalid Handle";
      }
      return Marshal.PtrToStringAnsi(Ptr);
    }

    /// <summary>
    /// Finds hostid.
    /// </summary>
    /// <returns>IntPtr pointing to hostid in string, NULL if unsuccessful</returns>
    [DllImport("DSILICLB.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FNP_GetHostID", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = false)]
    private static extern IntPtr FNP_GetHostID();

    /// <summary>
    /// Wrapper of FNP_GetHostID
    /// </summary>
    /// <returns>Host ID string, or "Invalid Handle" if unsuccessful</returns>

    public static string? GetHostID()
    {
      // Same sentinel rule as GetFlexID: failure gives "Invalid Handle", never null.
      var Ptr = FNP_GetHostID();
      if (Ptr == IntPtr.Zero)
      {
        return "Invalid Handle";
      }
      return Marshal.PtrToStringAnsi(Ptr);
    }

    public static VolumnInfo? GeVolumnInfo()
    {
      var Ptr = FNP_GetHostID();
      if (Ptr == IntPtr.Zero)
      {
        return new VolumnInfo();
      }
      return Marshal.PtrToStructure(Ptr, typeof(VolumnInfo)) as VolumnInfo?;
    }

    /// <summary>
    /// Get the disk serial number.
    /// </summary>
    [DllImport("DSILICLB.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FNP_GetDiskSN", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = false)]
    private static extern IntPtr FNP_GetDiskSN();
    #endregion

    #region Get Feature Info

    /// <summary>
    /// Retrieve a list of features within license files. A "feature" is defined as a
    /// specific instance of application functionality that is controlled by a license file.
    /// </summary>
    /// <param name="list">array with features added in strings </param>
    /// <param name="size">maxinum size of list</param>
    /// <returns>0 if successful, an error code otherwise</returns>
    [DllImport("DSILICLB.dll", CharSet = CharSet.Ansi, SetLastError = false, CallingConvention = CallingConvention.Cdecl, EntryPoint = "FNP_FeatureList")]
    [UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    private static extern int FNP_FeatureList([In, Out] string[] list, [In] int size);

    /// <summary>
    /// Wrapper of FNP_FeatureList
    /// </summary>
    /// <returns> Feature list</returns>
    public static string[]? GetFeatureList()
    {
      // The native call fills at most 128 slots. Reading stops at the first null or whitespace
      // entry, so any names after such a gap are dropped.
      var list = new string[128];
      // The size passed must equal the array length so the native side cannot write past it. The
      // return code is ignored, so a failed call leaves every slot null and gives an empty array.
      FNP_FeatureList(list, 128);

      var FeaturesList = new List<string>();
      foreach (var feature in list)
      {
        if (string.IsNullOrWhiteSpace(feature))
        {
          break;
        }
        FeaturesList.Add(feature);
      }
      return FeaturesList.ToArray();
    }

    /// <summary>
    /// Function to query the configuration of a feature
    /// </summary>
    /// <param name="list">Information from config operation</param>
    /// <param name="feature">feature name or "flexconfig"</param>
    [DllImport("DSILICLB.dll", CharSet = CharSet.Ansi, SetLastError = false, CallingConvention = CallingConvention.Cdecl, EntryPoint = "FNP_FeatureConfig")]
    private static extern int FNP_FeatureConfig([In, Out] string[] list, [In] string feature);

    /// <summary>
    /// Wrapper of FNP_FeatureConfig
    /// </summary>
    /// <param name="feature">feature name or "flexconfig"</param>
    /// <returns>Information from feature config</returns>
    public static string[]? GetFeatureConfiguration(string feature)
    {
      // There are eleven slots for the config data. Unlike GetFeatureList, the array is returned
      // untrimmed, so slots the native side did not fill stay null. The native return code is
      // ignored here as well.
      var list = new string[11];
      FNP_FeatureConfig(list, feature);
      return list;
    }

    #endregion

    #region Heartbeat

    /// <summary>
    /// Tests server connection. Primarily used to test wheter daemon and client can communicate
    /// </summary>
    /// <returns>0 if successful, an error code otherwise</returns>
    [DllImport("DSILICLB.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FNP_heartbeat", ExactSpelling = true, SetLastError = false)]
    private static extern ReturnValues FNP_heartbeat();

    /// <summary>
    /// Wrapper of FNP_heartbeat
    /// </summary>
    /// <returns>result as ReturnValues</returns>
    public static ReturnValues Heartbeat()
    {
      // The native code is passed through unchanged and nothing is thrown, so callers must compare
      // the result with ReturnValues.success themselves.
      return FNP_heartbeat();
    }

    #endregion


    /// <summary>
    /// Return error string from last error
    /// </summary>
    [DllImport("DSILICLB.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FNP_errstring", ExactSpelling = true, SetLastError = false)]
    private static extern IntPtr FNP_errstring();


    [DllImport("DSILICLB.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FNP_InitHandle", ExactSpelling = true, SetLastError = false)]
    private static extern ReturnValues FNP_InitHandle();

    /// <summary>
    /// Wrapper of FNP_InitHandle
    /// </summary>
    public static void InitializeHandle()
    {
      // Any code other than success becomes an APIError carrying that code's Description text.
      ReturnValues ret = FNP_InitHandle();
      if (ret != ReturnValues.success)
      {
        throw new APIError(CommonLibrary.GetDescriptionForEnum(ret));
      }
    }

    [DllImport("DSILICLB.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FNP_CreateJob", ExactSpelling = true, SetLastError = false)]
    private static extern ReturnValues FNP_CreateJob();
    /// <summary>
    /// Wrapper of FNP_CreateJob
    /// </summary>
    /// <exception cref="APIError">Thrown if Job fails to be created</exception>
    public static void CreateJob()
    {
      ReturnValues ret = FNP_CreateJob();
      if (ret != ReturnValues.success)
      {
        throw new APIError(CommonLibrary.GetDescriptionForEnum(ret));
      }
    }

    /// <summary>
    /// LibraryImport is source-generated, which is why Feature is declared partial. The path is
    /// sent as UTF-8, unlike the Ansi DllImport entries, so non-ASCII characters reach the native
    /// side as multi-byte sequences.
    /// </summary>
    [LibraryImport("DSILICLB.dll", EntryPoint = "FNP_SetAttr", StringMarshalling = StringMarshalling.Utf8)]
    [UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    private static partial ReturnValues FNP_SetAttr(string LicPath);

    public static void SetAttribute(string licensePath)
    {
      ReturnValues ret = FNP_SetAttr(licensePath);
      if (ret != ReturnValues.success)
      {
        throw new APIError(CommonLibrary.GetDescriptionForEnum(ret));
      }
    }

    /// <summary>
    /// This overload passes a fixed path to SetAttribute(string) and has the same throwing rules.
    /// </summary>
    public static void SetAttribute()
    {
      SetAttribute("D:\\Licenses");
    }

    [DllImport("DSILICLB.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FNP_GetVersion", ExactSpelling = true, SetLastError = false)]
    private static extern IntPtr FNP_GetVersion();

    public static string? GetVersion()
    {
      var Ptr = FNP_GetVersion();
      if (Ptr == IntPtr.Zero)
      {
        return "Invalid Handle";
      }
      return Marshal.PtrToStringAnsi(Ptr);
    }
    [DllImport("DSILICLB.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FNP_GetLicenseFile", ExactSpelling = true, SetLastError = false)]
    private static extern IntPtr FNP_GetLicenseFile();

    public static string? GetLicenseFile()
    {
      var Ptr = FNP_GetLicenseFile();
      if (Ptr == IntPtr.Zero)
      {
        return "Invalid Handle";
      }
      return Marshal.PtrToStringAnsi(Ptr);
    }

    [DllImport("DSILICLB.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FNP_CleanupHandle", ExactSpelling = true, SetLastError = false)]
    private static extern ReturnValues FNP_CleanupHandle();

    [DllImport("DSILICLB.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FNP_FreeJob", ExactSpelling = true, SetLastError = false)]

    private static extern ReturnValues FNP_FreeJob();
    public static void FreeJob()
    {
      FNP_FreeJob();
    }
    /// <summary>
    /// cleanup the flexnet inmemory data structures.
    /// </summary>
    public static void CleanupHandle()
    {
      FNP_CleanupHandle();
    }

    [LibraryImport("DSILICLB.dll", EntryPoint = "FNP_checkout", StringMarshalling = StringMarshalling.Utf8)]
    [UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    internal static partial int FNP_checkout(string FeatureName, string FeatureVersion, int NumberOfLicenses);
    /// <summary>
    /// Uses DefaultVersion "1.0" and a quantity of 1.
    /// </summary>
    public static FLEX_ERROR CheckOut(string feature)
    {
      return CheckOut(feature, DefaultVersion, 1);
    }
    public static FLEX_ERROR CheckOut(string feature, int quantity)
    {
      return CheckOut(feature, DefaultVersion, quantity);
    }
    public static FLEX_ERROR CheckOut(string feature, string version, int quantity)
    {
      // The native int is cut to 16 bits before the cast, in an unchecked context, so only the low
      // half survives. For example, 65535 becomes -1 and 65536 becomes 0.
      return (FLEX_ERROR)(short)FNP_checkout(feature, version, quantity);
    }
    [LibraryImport("DSILICLB.dll", EntryPoint = "FNP_checkin", StringMarshalling = StringMarshalling.Utf8)]
    [UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    internal static partial ReturnValues FNP_checkin(string FeatureName);
    public static void CheckIn(string feature)
    {
      // Unlike CheckOut, failure here throws APIError instead of returning the code.
      ReturnValues ret = FNP_checkin(feature);
      if (ret != ReturnValues.success)
      {
        throw new APIError(CommonLibrary.GetDescriptionForEnum(ret));
      }
    }

    [LibraryImport("DSILICLB.dll", EntryPoint = "FNP_perror", StringMarshalling = StringMarshalling.Utf8)]
    [UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    internal static partial ReturnValues FNP_perror(string szErrStr);

    public static string GetErrorString()
    {
      // The same "Invalid Handle" sentinel as the other string getters when the native side
      // returns no text.
      var Ptr = FNP_errstring();
      if (Ptr == IntPtr.Zero)
      {
        return "Invalid Handle";
      }
      return Marshal.PtrToStringAnsi(Ptr);
    }


  }

  /// <summary>
  /// Volumninfo structure to pass to external dll
  /// </summary>
  [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
  public struct VolumnInfo
  {
    /// <summary>
    /// Three pointer-sized ANSI string fields in sequential layout. The field order must match the
    /// native structure, and PtrToStructure copies each string into managed memory.
    /// </summary>
    [MarshalAs(UnmanagedType.LPStr)]
    public string VolumnName;   // c:, d: ...etc. /, /usr/home ...etc.
    [MarshalAs(UnmanagedType.LPStr)]
    public string DiskSerialNumber; // A6B33852 for c: ... etc.
    [MarshalAs(UnmanagedType.LPStr)]
    public string FileSysName; // "FAT32", "NTFS", "ext2"

    public VolumnInfo(string volumnName, string diskSerialNumber, string fileSysName)
    {
      VolumnName = volumnName;
      DiskSerialNumber = diskSerialNumber;
      FileSysName = fileSysName;
    }

  }

  /// <summary>
  /// FlexObject: A base class for common functions (like dispose) for any objects represented by flexnet handles.
  /// </summary>
  internal abstract class FlexObject : IDisposable
  {

    // Pointer to our native delete function so we can clean up a handle when we are disposed.
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void CleanupDelegate(IntPtr handle);

    /// <summary>
    /// Derived classes set Handle after construction. HandleDelete is the native release routine
    /// for that handle.
    /// </summary>
    protected CommonLibrary AppLibrary;
    protected IntPtr Handle = IntPtr.Zero;
    /// <summary>
    /// Holding the delegate in a field keeps it reachable for as long as the object lives, so it
    /// cannot be collected while Dispose may still call it.
    /// </summary>
    protected CleanupDelegate? HandleDelete;
    protected bool Disposed = false;


    public FlexObject(CommonLibrary appLibrary, CleanupDelegate? cleanup)
    {
      AppLibrary = appLibrary;
      HandleDelete = cleanup;
    }

    public IntPtr GetHandle()
    {
      return Handle;
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// The finalizer runs the same release path, so an undisposed handle is still freed at
    /// collection time.
    /// </summary>
    ~FlexObject()
    {
      Dispose(false);
    }

    /// <summary>
    /// The disposing flag is not used because only the native handle is released, which must happen
    /// on both the Dispose and the finalizer paths.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      // The Disposed flag makes repeated Dispose calls, and a finalizer after Dispose, into
      // no-ops, so the native delete runs at most once.
      if (!Disposed)
      {
        if (Handle != IntPtr.Zero && HandleDelete != null)
        {
          HandleDelete(Handle);
          // Clearing the handle makes GetHandle return zero after release, so no stale pointer is
          // handed out.
          Handle = IntPtr.Zero;
        }
        Disposed = true;
      }
    }
  }

  /// <summary>
  /// Thrown when fails to return value from Product Specification, 
  /// failed to create License Specification Handle
  /// </summary>
  public class CreateLicenseSpecException : Exception
  {
    public CreateLicenseSpecException() : base() { }
    public CreateLicenseSpecException(string message) : base(message) { }
  }
  /// <summary>
  /// Thrown when fails to populate license
  /// failed to populate product specification when license specification handle is created
  /// </summary>
  public class LicenseSpecPopulateFromTSException : Exception
  {
    public LicenseSpecPopulateFromTSException() : base() { }
    public LicenseSpecPopulateFromTSException(string message) : base(message) { }
  }
  /// <summary>
  /// Thrown when fails to populate all licenses content from the store (e.g. App Library Default)
  /// </summary>
  public class LicenseSpecPopulateAllFromTSException : Exception
  {
    public LicenseSpecPopulateAllFromTSException() : base() { }
    public LicenseSpecPopulateAllFromTSException(string message) : base(message) { }
  }
  /// <summary>
  /// Thrown when fails to request licenses from server 
  /// </summary>
  public class LicSpcPopulateFromServerTSException : Exception
  {
    public LicSpcPopulateFromServerTSException() : base() { }
    public LicSpcPopulateFromServerTSException(string message) : base(message) { }
  }
  /// <summary>
  /// Thrown when fails to request all licenses from floating license server
  /// </summary>
  public class LicSpcPopulateAllFromServerTSException : Exception
  {
    public LicSpcPopulateAllFromServerTSException() : base() { }
    public LicSpcPopulateAllFromServerTSException(string message) : base(message) { }
  }
  /// <summary>
  /// Thrown when fails to request number of license specifications from server
  /// </summary>
  public class LicenseSpecGetException : Exception
  {
    public LicenseSpecGetException() : base() { }
    public LicenseSpecGetException(string message) : base(message) { }
  }
}
