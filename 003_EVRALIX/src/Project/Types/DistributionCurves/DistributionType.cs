using EVRALIX.Enums;

namespace EVRALIX.Project.Types.DistributionCurves
{
    /// <summary>
    /// The DistributionType defines the type of curve that should be displayed.
    /// </summary>
    public enum DistributionType : byte
    {
        /// <summary>
        /// The kind of curve that is drawn.
        /// </summary>
        [StringValue("Normal")]
        Normal = 0,

        [StringValue("StdNormal")]
        StdNormal = 1,

        [StringValue("LogNormal")]
        LogNormal = 2,

        [StringValue("Exponential")]
        Exponential = 3,

        [StringValue("Weibull")]
        Weibull = 4,

        [StringValue("Beta")]
        Beta = 5,
    }
}
