/*
 * Byte enum naming what a reference points at; Unspecified is 0, the default.
 */
namespace EVRALIX.Project.References
{
    public enum ReferenceObject : byte
    {
        Unspecified,
        Item,
        Test,
        Design, 
        Aspect 
    }
}
