using EVRALIX.Enums;
using System;

namespace EVRALIX.DataConverters.DASH.eXpressML
{
    /// <summary>
    /// An enumerated type for the subfunction type
    /// </summary>
    public enum SubfunctionType : byte
    {
        /// <summary>
        /// The type has not been specified.
        /// </summary>
        [StringValue("unspecified")]
        Unspecified,

        /// <summary>
        /// The subfunction type is an action.
        /// </summary>
        [StringValue("action")]
        Action,

        /// <summary>
        /// The subfunction type is a test.
        /// </summary>
        [StringValue("test")]
        Test,

        /// <summary>
        /// The subfunction type is a user.
        /// </summary>
        [StringValue("user")]
        User
    }
}
