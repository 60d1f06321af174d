/*
 * Declares the imported COM interface of the licensing component, covering ID queries, feature
 * checkout (plain, silent, or reporting days left), verification, and per-feature status returned
 * as FLEX_ERROR.
 */
using System.Runtime.InteropServices;

namespace EVRALIX.Licensing
{
	/// <summary>
	/// Member order fixes the vtable slots of this imported interface, so reordering or inserting
	/// members misroutes calls. The DispId numbers serve late-bound callers.
	/// </summary>
	[ComImport]
	[GuidAttribute("3A71CB86-A6AE-4D4E-A28E-C481CCD6D6C2")]
	[TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FAggregatable)]
	public interface ILicense
	{
		[DispId(1)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string GetHostID();

		[DispId(2)]
		int CheckOut([In, MarshalAs(UnmanagedType.BStr)]string feature, [In, MarshalAs(UnmanagedType.BStr)]string version);

		[DispId(3)]
		void LicenseAdmin();

		[DispId(4)]
		int Verify([In]int indata);

		[DispId(5)]
		void InitRegistry(int hInstall);

		[DispId(6)]
		int CheckOutSilent([In, MarshalAs(UnmanagedType.BStr)]string feature, [In, MarshalAs(UnmanagedType.BStr)]string version);

		[DispId(7)]
		int CheckOut2([In, MarshalAs(UnmanagedType.BStr)]string feature, [In, MarshalAs(UnmanagedType.BStr)]string version, [In]int bSilent, out int nDaysLeft);

		[DispId(8)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string GetFlexID();

		[DispId(9)]
		int GetStatus([In, MarshalAs(UnmanagedType.BStr)]string feature, [In, MarshalAs(UnmanagedType.BStr)]string version, out FLEX_ERROR status);
	}
}
