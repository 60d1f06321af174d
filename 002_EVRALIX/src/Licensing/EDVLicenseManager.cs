using System;
using FlexNet;

namespace EVRALIX.Licensing
{
    /// <summary>
    /// Tracks the redline feature on one License instance, which is created lazily and dropped by
    /// ClearLicense.
    /// </summary>
    public class EDVLicenseManager
    {
        /// <summary>
        /// Gets or sets the status of the feature check. It should be LM_NOERROR if there are no errors.
        /// </summary>
        /// <value>
        /// The status.
        /// </value>
        public FLEX_ERROR Status
        {
            get
            {
                return _status;
            }
            set => _status = value;
        }

        /// <summary>
        /// Gets or sets a value indicating whether [red line is licensed].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [red line is licensed]; otherwise, <c>false</c>.
        /// </value>
        public bool RedLineIsLicensed { get => _redLineIsLicensed; set => _redLineIsLicensed = value; }

        internal static readonly string EDVRedlineFeature = "EDVRedline";
        internal static readonly string EDVRedlineVersion = "1.0";

        /// <summary>
        /// Contact the server dameon and get a check out of the license.
        /// All features are checked to verify if a license is available.  Once it is, its license key
        /// is checked out and ready for use.
        /// </summary>
        /// <param name="featurestatus">The featurestatus.</param>
        /// <returns></returns>
        private bool CheckRedlineLicenseExists(string licenseProduct, string licenseVersion, out FLEX_ERROR featurestatus)
        {
            int result = 0;
            bool licensed = false;

            if (_license == null)
            {
                _license = new License();
            }
            featurestatus = FLEX_ERROR.NotCheckedOut;
            try
            {
                result = _license.GetStatus(licenseProduct, licenseVersion, out featurestatus);
            }
            catch (Exception)
            {
                featurestatus = FLEX_ERROR.StatusCheckFailed;
            }
            if (result != 0)
            {
                if (featurestatus == FLEX_ERROR.LM_NOERROR)
                {
                    // ok, we got some product in common.
                    licensed = true;
                }
            }
            return licensed;
        }




        /// <summary>
        /// Checks out Redline license.  Makes it unavailable for other users.
        /// </summary>
        /// <returns></returns>
        public int CheckOutRedlineLicense(out FLEX_ERROR status)
        {
            int result = 0;

            if (_license == null)
            {
                _license = new License();
            }
            FLEX_ERROR featurestatus = FLEX_ERROR.NotCheckedOut;
            try
            {
                result = _license.GetStatus(EDVRedlineFeature, EDVRedlineVersion, out featurestatus);
            }
            catch
            {
            }
            if (result != 0)
            {
                if (featurestatus == FLEX_ERROR.LM_NOERROR)
                {
                    // ok, we got some product in common.
                    _redLineIsLicensed = true;
                    try
                    {
                        result = _license.CheckOut(EDVRedlineFeature, EDVRedlineVersion);
                    }
                    catch
                    {
                    }
                }
            }
            // This is the status from GetStatus, not from CheckOut.
            _status = featurestatus;
            status = _status;
            return result;
        }

        /// <summary>
        /// Clears the license. Causes things to recheck once called.
        /// </summary>
        public void ClearLicense()
        {
            // Dropping _license makes the next call build a new License instance.
            _redLineIsLicensed = false;
            _license = null;
            _status = FLEX_ERROR.NotCheckedOut;
        }

        protected FLEX_ERROR _status = FLEX_ERROR.NotCheckedOut;

        private bool _redLineIsLicensed;


        protected License _license;

        
    }
}
