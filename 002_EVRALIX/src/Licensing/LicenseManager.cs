using System;
using System.Collections.Generic;
using FlexNet;

namespace EVRALIX.Licensing
{
    /// <summary>
    /// <para>Centralized license manager built from a licensing profile. Callers supply a profile
    /// describing the main feature (and alternates) plus any optional modules; this class
    /// handles all check-out plumbing, attribute assignment, and available-feature bookkeeping.</para>
    /// </summary>
    public sealed class LicenseManager
    {
        private readonly LicenseProfile _profile;
        private readonly HashSet<string> _available;

        /// <summary>
        /// A manager for the given profile; nothing is checked out until CheckOutAllLicenses.
        /// </summary>
        public LicenseManager(LicenseProfile profile)
        {
            _profile = profile ?? throw new ArgumentNullException(nameof(profile));
            _available = new HashSet<string>();
        }

        /// <summary>
        /// Gets the licensing profile this manager is checking against.
        /// </summary>
        public LicenseProfile Profile => _profile;

        /// <summary>
        /// Gets the FlexNet status code from the most recent check-out attempt.
        /// </summary>
        public FLEX_ERROR Status { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the main feature is available for use.
        /// </summary>
        public bool IsLicensed { get; private set; }

        /// <summary>
        /// Gets the current FlexNet host ID. Useful when building system-bound profiles.
        /// </summary>
        public static string HostId => FlexNet.Feature.GetHostID() ?? string.Empty;

        /// <summary>
        /// <para>Checks whether the supplied feature (or alternate main feature) was successfully
        /// checked out during the most recent <see cref="CheckOutAllLicenses"/> call.</para>
        /// </summary>
        public bool IsFeatureLicensed(string featureName)
        {
            return !string.IsNullOrEmpty(featureName) && _available.Contains(featureName);
        }

        /// <summary>
        /// <para>Applies the persisted license source string (from
        /// <see cref="LicenseSourceStore"/>) to the FlexNet SDK. Callers should invoke this
        /// before <see cref="CheckOutAllLicenses(out FLEX_ERROR)"/> when they want to redirect
        /// the lookup path at runtime.</para>
        /// </summary>
        public static void ApplyLicenseSource()
        {
            // The job is freed and then recreated, so every earlier check-out is released before
            // the source is applied again.
            FlexNet.Feature.FreeJob();
            FlexNet.Feature.CreateJob();

            string source = LicenseSourceStore.LicenseSources;
            if (!string.IsNullOrWhiteSpace(source))
            {
                FlexNet.Feature.SetAttribute(source);
            }
            else
            {
                // If no source is stored, the SDK's default lookup is used.
                FlexNet.Feature.SetAttribute();
            }
        }

        /// <summary>
        /// <para>Attempts to check out the main profile feature, falling back to any configured
        /// alternates. When the main feature succeeds, every configured optional module is
        /// then checked out so callers can query <see cref="IsFeatureLicensed"/> at any time.</para>
        /// </summary>
        /// <param name="status">Receives the FlexNet status code from the main-feature check-out.</param>
        public void CheckOutAllLicenses(out FLEX_ERROR status)
        {
            // Availability is rebuilt from scratch on each call, so a failed retry leaves nothing
            // reported as licensed.
            _available.Clear();
            IsLicensed = false;

            ApplyLicenseSource();

            // A profile with no main feature counts as licensed, which allows modules to be
            // checked out by themselves.
            if (_profile.MainFeature == null)
            {
                // No main feature requirement: treat as licensed.
                IsLicensed = true;
                status = FLEX_ERROR.LM_NOERROR;
            }
            else
            {
                status = FlexNet.Feature.CheckOut(_profile.MainFeature.Name, _profile.MainFeature.MinimumVersion, 1);
                if (status == FLEX_ERROR.LM_NOERROR)
                {
                    _available.Add(_profile.MainFeature.Name);
                }
                else
                {
                    // Alternates are tried in order and the first success wins. If all fail,
                    // status keeps the main feature's error.
                    foreach (LicenseFeature alternate in _profile.AlternateMainFeatures)
                    {
                        FLEX_ERROR alternateStatus = FlexNet.Feature.CheckOut(alternate.Name, alternate.MinimumVersion, 1);
                        if (alternateStatus == FLEX_ERROR.LM_NOERROR)
                        {
                            status = alternateStatus;
                            _available.Add(alternate.Name);
                            break;
                        }
                    }
                }

                IsLicensed = status == FLEX_ERROR.LM_NOERROR;
            }

            if (IsLicensed)
            {
                // Module failures are not reported. A missing module is simply absent from
                // _available.
                foreach (LicenseFeature module in _profile.ModuleFeatures)
                {
                    FLEX_ERROR moduleStatus = FlexNet.Feature.CheckOut(module.Name, module.MinimumVersion, 1);
                    if (moduleStatus == FLEX_ERROR.LM_NOERROR)
                    {
                        _available.Add(module.Name);
                    }
                }
            }

            Status = status;
        }
    }

    /// <summary>
    /// <para>Represents a single FlexNet feature request: the license line name plus the minimum
    /// applicable version and a friendly label used when reporting failures.</para>
    /// </summary>
    public sealed class LicenseFeature
    {
        /// <summary>
        /// When no displayName is given, or it is blank, the feature name is used instead.
        /// </summary>
        public LicenseFeature(string name, string minimumVersion = "1.0", string displayName = null)
        {
            Name = name;
            MinimumVersion = minimumVersion;
            DisplayName = string.IsNullOrWhiteSpace(displayName) ? name : displayName;
        }

        public string Name { get; }
        public string MinimumVersion { get; }
        public string DisplayName { get; }
    }
}
