using System;
using EVRALIX.Enums;

namespace EVRALIX.Project.Types
{
    /// <summary>
    /// The MeasurementElementType defines where the measurment is located.
    /// </summary>
    /// <remarks>
    /// IOFlag was added to coresponed to the ioflag ATML element and was not understood as to what it is used
    /// for by the development team.
    /// </remarks>
    [Flags]
    public enum MeasurementElementType : ushort
    {
        /// <summary>
        /// A flags enum: a location may combine bits. For example, Port | Net is 0x000C. Unknown
        /// (0) means no bits are set.
        /// </summary>
        [StringValue("Unknown")]
        Unknown     = 0x0000,

        [StringValue("IOFlag")]
        IOFlag      = 0x0001,

        [StringValue("Function")]
        Function    = 0x0002,

        [StringValue("Port")]
        Port        = 0x0004,

        [StringValue("Net")]
        Net         = 0x0008,

        [StringValue("Item")]
        Item        = 0x0010,

        [StringValue("Object")]
        Object      = 0x0020,

        [StringValue("Other")]
        Other       = 0x0040,
    }
}
