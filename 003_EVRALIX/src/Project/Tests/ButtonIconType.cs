/*
 * Int enum of button icon modes with fixed values 0 to 3, each tagged with a StringValue equal to
 * its name.
 */
using EVRALIX.Enums;

namespace EVRALIX.Project.Tests
{
    public enum ButtonIconType : int
    {
        [StringValue("Normal")]
        Normal = 0,
        [StringValue("Swapped")]
        Swapped = 1,
        [StringValue("None")]
        None = 2,
        [StringValue("Custom")]
        Custom = 3,
    }
}
