using EVRALIX.Enums;

namespace EVRALIX.DataConverters.DASH
{
    /// <summary>
    /// An enumerated type for the error reasons.
    /// </summary>
    public enum PathErrorReason : byte
    {
        /// <summary>
        /// The error type has not been specified.
        /// </summary>
        [StringValue("NONE"), Description("The error type has not been specified.")]
        NONE,

        /// <summary>
        /// An invalid request was made to an LRU.
        /// </summary>
        [StringValue("INVALID"), Description("An invalid request was made to an LRU.")]
        INVALID,

        /// <summary>
        /// An LRU cannot execute a request due to interlocks not being satisfied.
        /// </summary>
        [StringValue("INTERLOCKS"), Description("An LRU cannot execute a request due to interlocks not being satisfied.")]
        INTERLOCKS,

        /// <summary>
        /// A user presses the abort button during the procedure.
        /// </summary>
        [StringValue("USER_ABORT"), Description("A user presses the abort button during the procedure.")]
        USER_ABORT,

        /// <summary>
        /// A LRU aborted the procedure.
        /// </summary>
        [StringValue("LRU_ABORT"), Description("A LRU aborted the procedure.")]
        LRU_ABORT,

        /// <summary>
        /// If any of the above reasons occurred.
        /// </summary>
        [StringValue("ALL_ABORTS"), Description("If any of the above reasons occurred.")]
        ALL_ABORTS,
    }
}
