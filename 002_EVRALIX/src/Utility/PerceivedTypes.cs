/*
 * Perceived file types numbered 0 to 6; None is 0 and the default.
 */
namespace EVRALIX.Utility;

public enum PerceivedTypes
{
    None = 0,
    Image = 1,
    Text = 2,
    Audio = 3,
    Video = 4,
    Compressed = 5,
    System = 6
}
