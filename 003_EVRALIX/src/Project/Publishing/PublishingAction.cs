/*
 * Byte-backed choice between including and excluding in publishing; Include is 0, the default.
 */
namespace EVRALIX.Project.Publishing
{
    public enum PublishingAction : byte
    {
        Include,
        Exclude,
    }
}
