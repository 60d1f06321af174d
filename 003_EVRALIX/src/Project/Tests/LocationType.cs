/*
 * Kind of element a Location's ID points to, stored as one byte by Location.Write.
 */
using EVRALIX.Enums;

namespace EVRALIX.Project.Tests
{
    public enum LocationType : byte
    {
        [StringValue("IoObject_ID")]
        IoObject = 0,
        [StringValue("Item_ID")]
        Item = 1,
        [StringValue("Object_ID")]
        ItemObject = 2,
        [StringValue("Net_ID")]
        Net = 3,
    }
}
