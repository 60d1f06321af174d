/*
 * Color label styles: Standard at zero, then Pipe and Wire.
 */
using EVRALIX.Enums;

namespace EVRALIX.Project.Types
{
    public enum ColorLabelType
    {
        Standard = 0,
        Pipe = 1,
        Wire = 2,
    }
}
