using System.Linq;
using EVRALIX.Enums;

namespace EVRALIX.DataConverters.DASH
{
    /// <summary>
    /// An enumerated type for the suspect update types.
    /// </summary>
    public enum SuspectUpdateType
    {
        /// <summary>
        /// Update suspect set manually.
        /// </summary>
        [StringValue("Manual"), DisplayValue("Manually Updated"), Description("Suspects are only updated through manual manipulation of the test shapes.")]
        Manual,

        /// <summary>
        /// Automatically update for fault code updates only.
        /// </summary>
        [StringValue("FaultCodesOnly"), DisplayValue("Fault Code Updates"), Description("Suspect updates for fault codes only. No component ambiguity updates.")]
        FaultCodesOnly,

        /// <summary>
        /// Automatically update for fault codes and component ambiguity updates.
        /// </summary>
        [StringValue("ComponentsAndFaultCodes"), DisplayValue("Fault Code and Ambiguity Updates"), Description("Suspect updates from diagnostics for both fault codes and component ambiguities.")]
        ComponentsAndFaultCodes
    }
}
