using System;
using System.Collections.Generic;
using System.Linq;

namespace EVRALIX.Licensing
{
    /// <summary>
    /// <para>What a program needs licensed: the main feature (or one of its alternates) and the
    /// optional modules, with the product name shown to the user. Read by <see cref="LicenseManager"/>
    /// and the licensing views.</para>
    /// </summary>
    public sealed class LicenseProfile
    {
        /// <param name="displayName">Product name shown to the user.</param>
        /// <param name="mainFeature">Feature that must be checked out; null when the program needs none.</param>
        /// <param name="alternateMainFeatures">Features accepted in place of the main feature, tried in order.</param>
        /// <param name="moduleFeatures">Optional add-on features.</param>
        public LicenseProfile(string displayName, LicenseFeature mainFeature,
            IEnumerable<LicenseFeature> alternateMainFeatures = null,
            IEnumerable<LicenseFeature> moduleFeatures = null)
        {
            DisplayName = displayName ?? string.Empty;
            MainFeature = mainFeature;
            AlternateMainFeatures = (alternateMainFeatures ?? Enumerable.Empty<LicenseFeature>()).ToList();
            ModuleFeatures = (moduleFeatures ?? Enumerable.Empty<LicenseFeature>()).ToList();
        }

        public string DisplayName { get; }
        public LicenseFeature MainFeature { get; }
        public IReadOnlyList<LicenseFeature> AlternateMainFeatures { get; }
        public IReadOnlyList<LicenseFeature> ModuleFeatures { get; }

        /// <summary>
        /// True when the feature name is the main feature, an alternate or a module of this profile.
        /// </summary>
        public bool IsAppFeature(string featureName)
        {
            if (string.IsNullOrEmpty(featureName))
                return false;
            return (MainFeature != null && MainFeature.Name == featureName)
                || AlternateMainFeatures.Any(f => f.Name == featureName)
                || ModuleFeatures.Any(f => f.Name == featureName);
        }
    }
}
