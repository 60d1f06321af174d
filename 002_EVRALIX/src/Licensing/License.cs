/*
 * Declares a COM coclass, created by its Guid, whose extern methods have no managed body and are
 * dispatched through ILicense by DispId, with strings marshalled as BSTRs. Two enums alongside it
 * name licensed products and license ID kinds.
 */
using System;
using System.Runtime.InteropServices;

namespace EVRALIX.Licensing;

[ComImport]
[TypeLibType(TypeLibTypeFlags.FCanCreate)]
[Guid("44C9AD9C-0AED-4988-8968-60A6CB5BB5A3")]
[ClassInterface(ClassInterfaceType.None)]
public sealed class License : ILicense
{
    [DispId(1)]
    [return: MarshalAs(UnmanagedType.BStr)]
    public extern string GetHostID();

    [DispId(2)]
    public extern int CheckOut(
        [In][MarshalAs(UnmanagedType.BStr)] string feature,
        [In][MarshalAs(UnmanagedType.BStr)] string version);

    [DispId(3)]
    public extern void LicenseAdmin();

    [DispId(4)]
    public extern int Verify(
        [In] int indata);

    [DispId(5)]
    public extern void InitRegistry(int hInstall);

    [DispId(6)]
    public extern int CheckOutSilent(
        [In][MarshalAs(UnmanagedType.BStr)] string feature,
        [In][MarshalAs(UnmanagedType.BStr)] string version);

    /// <summary>
    /// bSilent is an int rather than a bool, and the COM call writes nDaysLeft as an out value.
    /// </summary>
    [DispId(7)]
    public extern int CheckOut2(
        [In][MarshalAs(UnmanagedType.BStr)] string feature,
        [In][MarshalAs(UnmanagedType.BStr)] string version,
        [In] int bSilent,
        out int nDaysLeft);

    [DispId(8)]
    [return: MarshalAs(UnmanagedType.BStr)]
    public extern string GetFlexID();

    /// <summary>
    /// status is marshalled as a 2-byte integer (I2), so FLEX_ERROR values must fit in 16 bits.
    /// </summary>
    [DispId(9)]
    public extern int GetStatus(
        [In][MarshalAs(UnmanagedType.BStr)] string feature,
        [In][MarshalAs(UnmanagedType.BStr)] string version,
        [MarshalAs(UnmanagedType.I2)] out FLEX_ERROR status);

}

/// <summary>
/// Values are implicit, 0 to 9 in declaration order, so inserting a member renumbers every member
/// after it.
/// </summary>
public enum LicensedProduct
{
    RunTimeAuthoring,
    EVRALIXWorkbench,
    WorkbenchAPI,
    AtmlTestResults,
    PdelTestResults,
    WBDataAdmin,
    WorkbenchDatabase,
    eXpressDesignViewer,
    TestDRIVE,
    WBReports,
}

public enum LicenseIDType
{
    Desktop,
    Laptop
}
