/*
 * Enumerates kinds of design object, each tagged with a display string through StringValue
 * attributes.
 */
using EVRALIX.Enums;

namespace EVRALIX.Project.Design
{
    public enum ObjectType
    {
        [StringValue("Unknown")]
        Unknown,
        [StringValue("Component")]
        Component,
        [StringValue("Assembly")]
        Assembly,
        [StringValue("I/O Flag")]
        IOFlag,
        [StringValue("Annotation")]
        Annotation
    }
}
