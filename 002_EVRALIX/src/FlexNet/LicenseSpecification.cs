using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace FlexNet
{
  /// <summary>
  /// Represents a license specification handle.  This will contain functions to populate the specification
  /// from many different sources, and to return a enumerated list of products in the specification.
  /// </summary>
  internal partial class LicenseSpecification : FlexObject
  {
    /// <summary>
    /// These entry points return uint where 0 means failure. This is the reverse of the FNP
    /// routines in Feature, where 0 is success.
    /// </summary>
    [DllImport("lmgract.dll", CharSet = CharSet.Ansi, SetLastError = false, CallingConvention = CallingConvention.Cdecl, EntryPoint = "flxActCommonLicSpcCreate", ExactSpelling = true)]
    private static extern uint flxActCommonLicSpcCreate(IntPtr handle, out IntPtr licenseSpecHandle);
    [DllImport("lmgract.dll", CharSet = CharSet.Ansi, SetLastError = false, CallingConvention = CallingConvention.Cdecl, EntryPoint = "flxActCommonLicSpcDelete", ExactSpelling = true)]
    private static extern void flxActCommonLicSpcDelete(IntPtr licenseSpecHandle);
    [DllImport("lmgract.dll", CharSet = CharSet.Ansi, SetLastError = false, CallingConvention = CallingConvention.Cdecl, EntryPoint = "flxActCommonLicSpcPopulateFromTS", ExactSpelling = true)]
    private static extern uint flxActCommonLicSpcPopulateFromTS(IntPtr licenseSpecHandle);
    [DllImport("lmgract.dll", CharSet = CharSet.Ansi, SetLastError = false, CallingConvention = CallingConvention.Cdecl, EntryPoint = "flxActCommonLicSpcPopulateAllFromTS", ExactSpelling = true)]
    private static extern uint flxActCommonLicSpcPopulateAllFromTS(IntPtr licenseSpecHandle);
    /// <summary>
    /// The entitlement, product and server strings are sent as UTF-8.
    /// </summary>
    [LibraryImport("lmgract.dll", EntryPoint = "flxActCommonLicSpcPopulateFromServerTS", StringMarshalling = StringMarshalling.Utf8)]
    [UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    internal static partial uint flxActCommonLicSpcPopulateFromServerTS(IntPtr licenseSpecHandle, string EntitlementID, string ProductID, string LicenseServer);
    [LibraryImport("lmgract.dll", EntryPoint = "flxActCommonLicSpcPopulateAllFromServerTS", StringMarshalling = StringMarshalling.Utf8)]
    [UnmanagedCallConv(CallConvs = new Type[] { typeof(CallConvCdecl) })]
    internal static partial uint flxActCommonLicSpcPopulateAllFromServerTS(IntPtr licenseSpecHandle, string EntitlementID, string ProductID, string LicenseServer);
    [DllImport("lmgract.dll", CharSet = CharSet.Ansi, SetLastError = false, CallingConvention = CallingConvention.Cdecl, EntryPoint = "flxActCommonLicSpcGetNumberProducts", ExactSpelling = true)]
    private static extern uint flxActCommonLicSpcGetNumberProducts(IntPtr licenseSpecHandle);
    [DllImport("lmgract.dll", CharSet = CharSet.Ansi, SetLastError = false, CallingConvention = CallingConvention.Cdecl, EntryPoint = "flxActCommonLicSpcGet", ExactSpelling = true)]
    private static extern IntPtr flxActCommonLicSpcGet(IntPtr licenseSpecHandle, int index);

    /// <summary>
    /// Constructor to request the handle be created.
    /// </summary>
    /// <param name="appLibrary">The application library associated with the specification.</param>
    /// <exception cref="CreateLicenseSpecException">Thrown if-and-only-if the handle creation is unsuccessful.</exception>
    public LicenseSpecification(CommonLibrary appLibrary) : base(appLibrary, flxActCommonLicSpcDelete)
    {
      // The base constructor has already stored flxActCommonLicSpcDelete as the cleanup. The out
      // parameter writes straight into the protected Handle field. If this throws, the finalizer
      // still runs for the partly built object and frees Handle only when it is non-zero.
      if (flxActCommonLicSpcCreate(AppLibrary.Handle, out Handle) == 0)
      {
        // The error text is read from AppLibrary right after the failing call, before any other
        // native call can replace it.
        throw new CreateLicenseSpecException(AppLibrary.GetLastErrorDescription());
      }
    }
    /// <summary>
    /// Populate the license specification from the trusted storage. If no license specification
    /// exists at the top of the trusted storage, one will be created automatically.
    /// Exceptions: Any trusted storage exception thrown at any level of the internal architecture. For example if a network file is specified as the trusted storage but cannot be found then an exception will be thrown.
    /// </summary>
    public void PopulateFromTrustedStorage()
    {
      // Returns normally only on a non-zero native result. Otherwise it throws with AppLibrary's
      // last error description.
      if (flxActCommonLicSpcPopulateFromTS(Handle) == 0)
      {
        throw new LicenseSpecPopulateFromTSException(AppLibrary.GetLastErrorDescription());
      }
    }
    /// <summary>
    /// Populate the license specification from all trusted storage. If no license specification
    /// exists at the top of the trusted storage, one will be created automatically.
    /// Exceptions: Any trusted storage exception thrown at any level of the internal architecture. For example if a network file is specified as the trusted storage but cannot be found then an exception will be thrown.
    /// </summary>
    public void PopulateAllFromTrustedStorage()
    {
      if (flxActCommonLicSpcPopulateAllFromTS(Handle) == 0)
      {
        throw new LicenseSpecPopulateAllFromTSException(AppLibrary.GetLastErrorDescription());
      }
    }

    /// <summary>
    /// Populate the license specification from a server. This will request the server send
    /// the contents if the entitlement and merge the contents sent with the current contents.
    /// Intended to be used with a floating license server.
    /// </summary>
    /// <param name="EntitlementID">The entitlement to request.</param>
    /// <param name="ProductID">The product ID to request.</param>
    /// <param name="LicenseServer">The server from which to request.</param>
    public void PopulateFromServerTrustedStorage(string EntitlementID, string ProductID, string LicenseServer)
    {
      // Same rule as the trusted-storage populate: a zero result throws
      // LicSpcPopulateFromServerTSException.
      if (flxActCommonLicSpcPopulateFromServerTS(Handle, EntitlementID, ProductID, LicenseServer) == 0)
      {
        throw new LicSpcPopulateFromServerTSException(AppLibrary.GetLastErrorDescription());
      }
    }
    /// <summary>
    /// Populate the license specification from all server. This will request the server send
    /// the contents if the all entitlements and merge the contents sent with the current contents.
    /// Intended to be used with a floating license server.
    /// </summary>
    /// <param name="EntitlementID">The entitlement to request.</param>
    /// <param name="ProductID">The product ID to request.</param>
    /// <param name="LicenseServer">The server from which to request.</param>
    public void PopulateAllFromServerTrustedStorage(string EntitlementID, string ProductID, string LicenseServer)
    {
      if (flxActCommonLicSpcPopulateAllFromServerTS(Handle, EntitlementID, ProductID, LicenseServer) == 0)
      {
        throw new LicSpcPopulateAllFromServerTSException(AppLibrary.GetLastErrorDescription());
      }
    }
    /// <summary>
    /// Get the number of products in the license specification.
    /// </summary>
    /// <returns>The number of products.</returns>
    public uint GetNumberProducts()
    {
      // The count comes back as uint, while GetProduct takes an int index.
      return flxActCommonLicSpcGetNumberProducts(Handle);
    }
    /// <summary>
    /// Get a  specific product based on index.
    /// </summary>
    /// <param name="index">The index of the product requested.</param>
    /// <returns>A product specification handle.</returns>
    /// <exception cref="LicenseSpecGetException">Thrown if-and-only-if the product at index is not found/</exception>
    public ProductLicenseSpecification GetProduct(int index)
    {
      var spec = flxActCommonLicSpcGet(Handle, index);

      // A null product pointer is the only failure signal here; any non-null pointer is wrapped in
      // a new ProductLicenseSpecification.
      if (spec == IntPtr.Zero)
      {
        throw new LicenseSpecGetException(AppLibrary.GetLastErrorDescription());
      }
      return new ProductLicenseSpecification(AppLibrary, spec);
    }
  }



}
