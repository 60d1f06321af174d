/*
 * Int-backed docking modes with explicit values 0 to 2, each tagged with a StringValue text.
 */
using EVRALIX.Enums;

namespace EVRALIX.Project.Scripting
{
    public enum DockType : int
    {
        [StringValue("Document")]
        Document = 0,
        [StringValue("Panel")]
        Panel = 1,
        [StringValue("Float")]
        Float = 2,
    }
}
