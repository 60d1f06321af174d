using EVRALIX.Enums;

namespace EVRALIX.DataConverters.DASH
{
    /// <summary>
    /// An enumerated type for the maintenance state.
    /// </summary>
    public enum MaintenanceState : byte
    {
        /// <summary>
        /// Maintenance state is on.
        /// </summary>
        [StringValue("ON")]
        ON,

        /// <summary>
        /// Maintenance state is off.
        /// </summary>
        [StringValue("OFF")]
        OFF,
    }
}
