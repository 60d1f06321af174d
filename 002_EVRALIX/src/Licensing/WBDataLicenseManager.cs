/*
 * Decides whether the database admin tool may run by probing three license features in order and
 * checking out the first one reported as available. Each probe goes through the inherited _license
 * object, which is created on first use, and every call to it swallows exceptions, so a failure
 * just falls through to the next feature. The last status seen is kept in the inherited _status
 * field and also returned to the caller. ClearWorkbenchLicenses resets that state so the next
 * check starts over.
 */
using System.Collections.Concurrent;

namespace EVRALIX.Licensing;

public class WBDataLicenseManager : AbstractLicenseManager
{

	static readonly string RTATFeature = "Run-TimeAuth";
	static readonly string RTATVersion = "3.0";
	static readonly string workbenchFeature = "WorkbenchDatabase";
	static readonly string workbenchVersion = "1.0";
	static readonly string licenseProduct = "WBDataAdmin";
	static readonly string licenseVersion = "1.0";

	#region Properties

	bool _isLicensed;
	public bool IsLicensed
	{
		get => _isLicensed;
		set => _isLicensed = value;
	}
	#endregion

	public WBDataLicenseManager()
	{
	}

	#region Methods
	public int CheckOutWBDataLicense(out FLEX_ERROR status)
	{
		int returnCode = 0;
		if (_license is null)
			_license = new License();

		FLEX_ERROR _status = FLEX_ERROR.NotCheckedOut;
		try
		{
			returnCode = _license.GetStatus(licenseProduct, licenseVersion,  out _status);
		}
		catch
		{ }
		// A probe counts as a grant only when the call returned nonzero and the status casts to
		// zero; returnCode 1 with status 0 grants, while returnCode 0 never grants whatever the
		// status.
		if ((returnCode != 0) && (((short)_status) == (short)0))
		{
			this.IsLicensed = true;
			try
			{
				returnCode = _license.CheckOut(licenseProduct, licenseVersion);
			}
			catch
			{ }
		}

		// Skipped once an earlier probe granted a license, or when IsLicensed was already set true
		// before the call.
		if (!this.IsLicensed)
		{
			try
			{
				returnCode = _license.GetStatus(RTATFeature, RTATVersion,  out _status);
			}
			catch
			{ }
			if ((returnCode != 0) && (((short)_status) == (short)0))
			{
				this.IsLicensed = true;
				try
				{
					returnCode = _license.CheckOut(RTATFeature, RTATVersion);
				}
				catch
				{ }
			}
		}
		if (!this.IsLicensed)
		{
			try
			{
				returnCode = _license.GetStatus(workbenchFeature, workbenchVersion, out _status);
			}
			catch
			{ }
			if ((returnCode != 0) && (((short)_status) == (short)0))
			{
				this.IsLicensed = true;
				try
				{
					returnCode = _license.CheckOut(workbenchFeature, workbenchVersion);
				}
				catch
				{ }
			}
		}

		// After a grant, returnCode is the CheckOut result, while _status comes from the last
		// GetStatus that ran, so the two can describe different calls.
		this._status = _status;
		status = this._status;

		return returnCode;
	}

	public void ClearWorkbenchLicenses()
	{
		_isLicensed = false;
		_license = null;
		_status = FLEX_ERROR.NotCheckedOut;
	}

	#endregion
}
