/*
 * Lists the ways an interface can be presented, each with a lowercase StringValue text form and a
 * DisplayValue label.
 */
using EVRALIX.Enums;

namespace EVRALIX.Project.Tests.Implement
{
    public enum InterfaceType : byte
    {
        [StringValue("none")]
        [DisplayValue("None")]
        None = 0,
        [StringValue("overlay")]
        [DisplayValue("Overlay")]
        Overlay = 1,
        [StringValue("pop-up")]
        [DisplayValue("Pop-Up")]
        PopUp = 2,
        [StringValue("query")]
        [DisplayValue("Query")]
        Query = 3,
    }
}
