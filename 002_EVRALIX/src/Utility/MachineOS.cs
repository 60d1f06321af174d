/*
 * Operating system IDs numbered 1 to 9; Unknown is 0, which is also the default.
 */
namespace EVRALIX.Utility;

public enum MachineOS
{
    Unknown = 0,
    Windows95 = 1,
    Windows98 = 2,
    WindowsME = 3,
    WindowsNT = 4,
    Windows2000 = 5,
    WindowsXP = 6,
    WindowsVista = 7,
    Windows7 = 8,
    Windows8 = 9
}
