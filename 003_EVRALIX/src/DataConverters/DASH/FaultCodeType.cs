using System;
using EVRALIX.Enums;

namespace EVRALIX.DataConverters.DASH
{
    /// <summary>
    /// An enumerated type for the location
    /// where DASH should search for the fault code attribute for every fault detection test.
    /// </summary>
    public enum FaultCodeType : byte
    {
        /// <summary>
        /// Fault codes are assigned to all detection tests using an attribute value.
        /// </summary>
        [StringValue("DetectionTestAttribute"), DisplayValueAttribute("Detection Test Attribute"), Description("Fault codes are assigned to all detection tests using an attribute value.")]
        DetectionTestAttribute,

        /// <summary>
        /// Fault codes are assigned to all fault groups using an attribute value.
        /// </summary>
        [StringValue("FaultGroupAttribute"), DisplayValueAttribute("Fault Group Attribute"), Description("Fault codes are assigned to all fault groups using a fault template attribute value.")]
        FaultGroupAttribute,

        /// <summary>
        /// Fault codes are manually assigned using a static attribute value.
        /// </summary>
        [StringValue("Manual"), DisplayValueAttribute("Manually Defined"), Description("Fault codes are manually assigned using a static.")]
        Manual,
    }
}
