using EVRALIX.Enums;

namespace EVRALIX.DataConverters.DASH
{
    /// <summary>
    /// An enumerated type for the return values.
    /// </summary>
    public enum ReturnValue
    {
        /// <summary>
        /// No value specified.
        /// </summary>
        [StringValue("NotSpecified")]
        NotSpecified,

        /// <summary>
        /// The return value is YES.
        /// </summary>
        [StringValue("YES")]
        YES,

        /// <summary>
        /// The return value is NO.
        /// </summary>
        [StringValue("NO")]
        NO,

        /// <summary>
        /// The return value is ABORT.
        /// </summary>
        [StringValue("ABORT")]
        ABORT,

        /// <summary>
        /// The return value is NONE.
        /// </summary>
        [StringValue("NONE")]
        NONE
    }
}
