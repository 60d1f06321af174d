/*
 * Increment modes valued 1 to 3; default 0 matches no member.
 */
namespace EVRALIX.Utility;

public enum IncrementMode
{
    AlphaNumeric = 1,
    Alpha = 2,
    Numeric = 3
}
