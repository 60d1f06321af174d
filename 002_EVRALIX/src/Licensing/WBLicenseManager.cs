/*
 * Tracks which workbench tier and add-on features the session is entitled to, filling a set of
 * flags by querying the inherited _license object. CheckOutAllLicenses and its silent variant
 * first settle the base tier, trying 5.0, then 4.0, then 3.0, and only on success probe the four
 * add-ons. In preview mode every feature getter except IsLicensed reports granted without any
 * check; API mode changes only the reported product. The flags can also be copied from another
 * manager, forced on together, or cleared for a fresh check.
 */
using System.Collections.Concurrent;

namespace EVRALIX.Licensing;

public sealed class WBLicenseManager : AbstractLicenseManager, IWBLicenseManager
{
    static readonly string licenseProduct = "EVRALIXWorkbench";
	static readonly string minimumProductVersion = "5.0";
	static readonly string ATMLLicenseProduct = "ATMLTestResults";
	static readonly string ATMLLicenseVersion = "1.0";
	static readonly string PDELLicenseProduct = "PDELTestResults";
	static readonly string WBDataProduct = "WorkbenchDatabase";
	static readonly string WBDataVersion = "1.0";
	static readonly string DynamicReasoner = "DynReas";
	static readonly string DynReasVersion = "1.0";
    
    /// <summary>
    /// PDEL version granted so far: it starts at 1.0, becomes 2.0 when that version is available,
    /// and is the version CheckOutPDELLicense checks out.
    /// </summary>
    private string _pdelLicenseLevel = "1.0";
    #region Properties

    /// <summary>
    /// Stored entitlements. Most public getters OR these with _isPreview, so read the fields
    /// directly when the preview override must not apply.
    /// </summary>
    bool _allow400Features;
	bool _allow500Features;
	bool _isLicensed;
	bool _atmlTestResultsAvailable;
	bool _pdelTestResultsAvailable;
	bool _databaseLicenseAvailable;
	bool _dynamicReasonerLicenseAvailable;
	bool _isPreview;
	bool _isAPI;
    public bool IsLicensed
	{
		get => _isLicensed;
		set => _isLicensed = value;
	}
	/// <summary>
	/// Setting true also marks the session licensed; setting false leaves IsLicensed untouched.
	/// </summary>
	public bool Allow400Features
	{
		get => _allow400Features || _isPreview;
		set
		{
			_allow400Features = value;
			if (_allow400Features)
				_isLicensed = true;
		}
	}
	/// <summary>
	/// Setting true cascades through Allow400Features, so a 5.0 grant implies the 4.0 tier and
	/// licensing; setting false clears only this flag.
	/// </summary>
	public bool Allow500Features
	{
		get => _allow500Features || _isPreview;
		set
		{
			_allow500Features = value;
			if (_allow500Features)
			{
				Allow400Features = true;
				_isLicensed = true;
			}
		}
	}
	public bool IsPreview
	{
		get => _isPreview;
        set => _isPreview = value;
	}
	public bool IsAPI
	{
		get => _isAPI;
		set => _isAPI = value;
	}
    public bool IsNotPreviewOrAPI
    {
        get => !_isPreview && !_isAPI;
    }
	/// <summary>
	/// Defaults describing the caller; no method in this class reads them.
	/// </summary>
	public LicensedProduct CallingProduct { get; set; } = LicensedProduct.EVRALIXWorkbench;
	public string? CallingVersion { get; set; } = "5.0";

	/// <summary>
	/// Preview takes precedence over API when both are set; with neither set, the workbench product
	/// is reported.
	/// </summary>
	public LicensedProduct LicensedProduct
	{
		get
		{
			if (_isPreview)
				return LicensedProduct.RunTimeAuthoring;
			else if (_isAPI)
				return LicensedProduct.WorkbenchAPI;
			return LicensedProduct.EVRALIXWorkbench;
		}
	}
	public bool ATMLTestResultsAvailable
	{
		get => _atmlTestResultsAvailable || _isPreview;
	}
	public bool PDELTestResultsAvailable
	{
		get => _pdelTestResultsAvailable || _isPreview;
	}

    /// <summary>
    /// Preview mode reports 2.0 regardless of which level was checked out.
    /// </summary>
    public string PDELLicenseLevel
	{
		get
		{
			if (_isPreview)
				return "2.0";
			return _pdelLicenseLevel;
		}
	}

    public bool DatabaseLicenseAvailable
	{
		get => _databaseLicenseAvailable || _isPreview;
	}
    public bool DynamicReasonerLicenseAvailable
	{
		get => _dynamicReasonerLicenseAvailable || _isPreview;
	}
    public bool StartedFromMain { get; set; }
    #endregion

    #region Methods

    /// <summary>
    /// Runs the tier check only when not yet licensed. On success each add-on is probed and its
    /// status discarded, so the caller gets LM_NOERROR even when no add-on is granted. A failed
    /// tier check yields StatusCheckFailed and probes no add-ons.
    /// </summary>
    public void CheckOutAllLicenses(out FLEX_ERROR status)
	{
		if (!this.IsLicensed)
		{
			if (this.CheckOutWorkbenchLicense(out status) != 0 && ((short)status) == (short)0)
			{
				FLEX_ERROR _status;
				CheckOutATMLLicense(out _status);
				CheckOutPDELLicense(out _status);
				CheckOutWorkbenchDatabaseLicense(out _status);
				CheckOutDynamicReasonerLicense(out _status);
				status = FLEX_ERROR.LM_NOERROR;
			}
			else
			{
				status = FLEX_ERROR.StatusCheckFailed;
			}
		}
		else
		{
			status = FLEX_ERROR.LM_NOERROR;
		}
	}
	/// <summary>
	/// Same flow as CheckOutAllLicenses, except that the tier checkout uses the silent call.
	/// </summary>
	public void CheckOutWorkbenchLicensesSilently(out FLEX_ERROR status)
	{
		if (!IsLicensed)
		{
			if (this.CheckOutWorkbenchLicenseSilently(out status) != 0 && ((short)status) == (short)0)
			{
				FLEX_ERROR _status;
				CheckOutATMLLicense(out _status);
				CheckOutPDELLicense(out _status);
				CheckOutWorkbenchDatabaseLicense(out _status);
				CheckOutDynamicReasonerLicense(out _status);
				status = FLEX_ERROR.LM_NOERROR;
			}
			else
			{
				status = FLEX_ERROR.StatusCheckFailed;
			}

		}
		else
		{
			status = FLEX_ERROR.LM_NOERROR;
		}
	}
	/// <summary>
	/// Grants every tier and add-on, with PDEL at 2.0, purely by setting flags; the license object
	/// is not consulted and nothing is checked out.
	/// </summary>
	public void AllowSpecialAccess()
	{
		_allow400Features = true;
		_allow500Features = true;
		_isLicensed = true;
		_status = FLEX_ERROR.LM_NOERROR;
		_atmlTestResultsAvailable = true;
		_pdelTestResultsAvailable = true;
		_pdelLicenseLevel = "2.0";
		_databaseLicenseAvailable = true;
		_dynamicReasonerLicenseAvailable = true;
	}
    /// <summary>
    /// Probes from the highest version down, stopping once a tier sets IsLicensed, then checks out
    /// the version of the best tier found. Example: 5.0 fails and 4.0 succeeds, so Allow400Features
    /// sets IsLicensed, the 3.0 probe is skipped, and CheckOut is called with 4.0.
    /// </summary>
    public int CheckOutWorkbenchLicense(out FLEX_ERROR status)
	{
		int returnCode = 0;
		if (_license is null)
			_license = new License();

        FLEX_ERROR _status = FLEX_ERROR.NotCheckedOut;
        try
		{
			returnCode = _license.GetStatus(licenseProduct, minimumProductVersion, out _status);
		}
		catch
		{ }
		if ((returnCode != 0) && (((short)_status) == (short)0))
		{
			this.Allow500Features = true;
		}
		// Also skipped when IsLicensed was already true on entry, leaving the tier flags as they
		// were.
		if (!this.IsLicensed)
		{
			try
			{
				returnCode = _license.GetStatus(licenseProduct, "4.0", out _status);
			}
			catch
			{ }
			if ((returnCode != 0) && (((short)_status) == (short)0))
			{
				this.Allow400Features = true;
			}
		}
		if (!this.IsLicensed)
		{
			try
			{
				returnCode = _license.GetStatus(licenseProduct, "3.0", out _status);
			}
			catch
			{ }
			if ((returnCode != 0) && (((short)_status) == (short)0))
			{
				this.IsLicensed = true;
			}
		}

		// Reads through the getters, so preview mode selects the 5.0 checkout even when no probe
		// succeeded. When nothing at all is granted, a 3.0 checkout is still attempted, and its
		// return code is what the caller sees.
		if (this.Allow500Features)
		{
			try
			{
				returnCode = _license.CheckOut(licenseProduct, "5.0");
			}
			catch
			{ }
		}
		else if (this.Allow400Features)
		{
			try
			{
				returnCode = _license.CheckOut(licenseProduct, "4.0");
			}
			catch
			{ }
		}
		else
		{
			try
			{
				returnCode = _license.CheckOut(licenseProduct, "3.0");
			}
			catch
			{ }
		}

		// Status comes from the last GetStatus that ran, but returnCode comes from the final
		// checkout, so the two may describe different versions.
		this._status = _status;
		status = this._status;

		return returnCode;
	}
	/// <summary>
	/// Same probe sequence as CheckOutWorkbenchLicense; only the final checkout differs, using
	/// CheckOutSilent.
	/// </summary>
	public int CheckOutWorkbenchLicenseSilently(out FLEX_ERROR status)
	{
		int returnCode = 0;
		if (_license is null)
			_license = new License();

        FLEX_ERROR _status = FLEX_ERROR.NotCheckedOut;
        try
		{
			returnCode = _license.GetStatus(licenseProduct, "5.0", out _status);
		}
		catch
		{ }
		if ((returnCode != 0) && (((short)_status) == (short)0))
		{
			this.Allow500Features = true;
		}
		if (!this.IsLicensed)
		{
			try
			{
				returnCode = _license.GetStatus(licenseProduct, "4.0", out _status);
			}
			catch
			{ }
			if ((returnCode != 0) && (((short)_status) == (short)0))
			{
				this.Allow400Features = true;
			}
		}
		if (!this.IsLicensed)
		{
			try
			{
				returnCode = _license.GetStatus(licenseProduct, "3.0", out _status);
			}
			catch
			{ }
			if ((returnCode != 0) && (((short)_status) == (short)0))
			{
				this.IsLicensed = true;
			}
		}

		if (this.Allow500Features)
		{
			try
			{
				returnCode = _license.CheckOutSilent(licenseProduct, "5.0");	
			}
			catch
			{ }
		}
		else if (this.Allow400Features)
		{
			try
			{
				returnCode = _license.CheckOutSilent(licenseProduct, "4.0");
			}
			catch
			{ }
		}
		else
		{
			try
			{
				returnCode = _license.CheckOutSilent(licenseProduct, "3.0");
			}
			catch
			{ }
		}

		this._status = _status;
		status = this._status;

		return returnCode;
	}
	public int CheckOutATMLLicense(out FLEX_ERROR status)
	{
		int returnCode = 0;
		if (_license is null)
			_license = new License();

        FLEX_ERROR _status = FLEX_ERROR.NotCheckedOut;
        try
		{
			// Unlike the other add-ons, a silent checkout is tried before the status query, and
			// the query then overwrites its return code. If the feature turns out to be available,
			// the checkout is repeated below.
			returnCode = _license.CheckOutSilent(ATMLLicenseProduct, ATMLLicenseVersion);
			returnCode = _license.GetStatus(ATMLLicenseProduct, ATMLLicenseVersion, out _status);
		}
		catch
		{ }
		if ((returnCode != 0) && (((short)_status) == (short)0))
		{
			this._atmlTestResultsAvailable = true;
		}

		// Uses the getter, so preview mode triggers a checkout even when the status query failed;
		// the same holds for the other add-ons.
		if (this.ATMLTestResultsAvailable)
		{
			try
			{
				returnCode = _license.CheckOutSilent(ATMLLicenseProduct, ATMLLicenseVersion);
			}
			catch
			{ }
		}

		this._status = _status;
		status = this._status;

		return returnCode;
	}
	/// <summary>
	/// Tries 2.0 first and falls back to 1.0, recording the granted level so the checkout requests
	/// exactly that version.
	/// </summary>
	public int CheckOutPDELLicense(out FLEX_ERROR status)
	{
		int returnCode = 0;
		if (_license is null)
			_license = new License();

        FLEX_ERROR _status = FLEX_ERROR.NotCheckedOut;
        try
		{
			returnCode = _license.GetStatus(PDELLicenseProduct, "2.0", out _status);
		}
		catch
		{ }
		if ((returnCode != 0) && (((short)_status) == (short)0))
		{
			this._pdelTestResultsAvailable = true;
			_pdelLicenseLevel = "2.0";
		}

		// In preview mode the getter is already true, so the 1.0 probe is skipped and the checkout
		// uses whatever level is stored, 1.0 unless the 2.0 probe succeeded.
		if (!this.PDELTestResultsAvailable)
		{
			try
			{
				returnCode = _license.GetStatus(PDELLicenseProduct, "1.0", out _status);
			}
			catch
			{ }
			if ((returnCode != 0) && (((short)_status) == (short)0))
			{
				this._pdelTestResultsAvailable = true;
				_pdelLicenseLevel = "1.0";
			}
		}

		if (this.PDELTestResultsAvailable)
		{
			try
			{
				returnCode = _license.CheckOutSilent(PDELLicenseProduct, _pdelLicenseLevel);
			}
			catch
			{ }
		}

		this._status = _status;
		status = this._status;

		return returnCode;
	}
	/// <summary>
	/// Single-version probe for the database feature, followed by a silent checkout when it is
	/// available.
	/// </summary>
	public int CheckOutWorkbenchDatabaseLicense(out FLEX_ERROR status)
	{
		int returnCode = 0;
		if (_license is null)
			_license = new License();

        FLEX_ERROR _status = FLEX_ERROR.NotCheckedOut;
        try
		{
			returnCode = _license.GetStatus(WBDataProduct, WBDataVersion, out _status);
		}
		catch
		{ }
		if ((returnCode != 0) && (((short)_status) == (short)0))
		{
			this._databaseLicenseAvailable = true;
		}

		if (this.DatabaseLicenseAvailable)
		{
			try
			{
				returnCode = _license.CheckOutSilent(WBDataProduct, WBDataVersion);
			}
			catch
			{ }
		}

		this._status = _status;
		status = this._status;

		return returnCode;
	}
	/// <summary>
	/// Same single-version probe and silent checkout as the database feature, applied to the
	/// reasoner feature.
	/// </summary>
	public int CheckOutDynamicReasonerLicense(out FLEX_ERROR status)
	{
		int returnCode = 0;
		if (_license is null)
			_license = new License();

        FLEX_ERROR _status = FLEX_ERROR.NotCheckedOut;
        try
		{
			returnCode = _license.GetStatus(DynamicReasoner, DynReasVersion, out _status);
		}
		catch
		{ }
		if ((returnCode != 0) && (((short)_status) == (short)0))
		{
			this._dynamicReasonerLicenseAvailable = true;
		}

		if (this.DynamicReasonerLicenseAvailable)
		{
			try
			{
				returnCode = _license.CheckOutSilent(DynamicReasoner, DynReasVersion);
			}
			catch
			{ }
		}

		this._status = _status;
		status = this._status;

		return returnCode;
	}
	/// <summary>
	/// Returns every entitlement flag and the PDEL level to their initial values and drops the
	/// license object, so the next check creates a new one. IsPreview and IsAPI are not reset, so
	/// preview mode still reports features as available.
	/// </summary>
	public void ClearWorkbenchLicenses()
	{
		_allow400Features = false;
		_allow500Features = false;
		_isLicensed = false;
		_license = null;
		_status = FLEX_ERROR.NotCheckedOut;
		_atmlTestResultsAvailable = false;
		_pdelTestResultsAvailable = false;
		_databaseLicenseAvailable = false;
		_dynamicReasonerLicenseAvailable = false;
		_pdelLicenseLevel = "1.0";
	}

	/// <summary>
	/// Always returns true, without consulting any license state.
	/// </summary>
	public static bool VerifyHeartBeat()
	{
		return true;
	}

	/// <summary>
	/// Copies every entitlement flag, both mode flags and the PDEL level from another manager; a
	/// null argument leaves this one unchanged. Values are read through the source's getters, so a
	/// WBLicenseManager source in preview mode passes true for each feature and level 2.0 even if
	/// its stored flags are false.
	/// </summary>
	public void SetLicenseLevels(IWBLicenseManager licenseManager)
	{
		if (licenseManager is null)
			return;
		_allow400Features = licenseManager.Allow400Features;
		_allow500Features = licenseManager.Allow500Features;
		this._isLicensed = licenseManager.IsLicensed;
		this._atmlTestResultsAvailable = licenseManager.ATMLTestResultsAvailable;
		this._pdelTestResultsAvailable = licenseManager.PDELTestResultsAvailable;
		this._databaseLicenseAvailable = licenseManager.DatabaseLicenseAvailable;
		this._dynamicReasonerLicenseAvailable = licenseManager.DynamicReasonerLicenseAvailable;
		this._isAPI = licenseManager.IsAPI;
		this._isPreview = licenseManager.IsPreview;
		this._pdelLicenseLevel = licenseManager.PDELLicenseLevel;
    }
    #endregion
}
