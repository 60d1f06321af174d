/*
 * Byte-sized justification values, each tagged with a matching StringValue, e.g. Full is 3 and
 * "Full".
 */
using EVRALIX.Enums;

namespace EVRALIX.Utility;

public enum TextJustification : byte
{
    [StringValue("Left")]
    Left = 0,

    [StringValue("Center")]
    Center = 1,

    [StringValue("Right")]
    Right = 2,

    [StringValue("Full")]
    Full = 3
}
