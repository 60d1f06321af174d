/*
 * Byte result of a check: Success, NoMatch, or MatchNoValue.
 */
namespace EVRALIX.Project.TRD
{
    public enum CheckReturn : byte
    {
        Success,
        NoMatch,
        MatchNoValue,
    }
}
