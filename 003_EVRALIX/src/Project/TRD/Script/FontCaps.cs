/*
 * Capitalization styles for font text; Normal is 0, the default.
 */
namespace EVRALIX.Project.TRD.Script
{
    public enum FontCaps
    {
        Normal,
        SmallCaps,
        AllCaps,
    }
}
