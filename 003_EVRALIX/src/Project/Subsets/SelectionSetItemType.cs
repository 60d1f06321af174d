/*
 * Byte enum of the kinds of entry a selection set may hold: Item 0, Function 1, FailureMode 2.
 */
using EVRALIX.Enums;

namespace EVRALIX.Project.Subsets
{
    public enum SelectionSetItemType : byte
    {
        [StringValue("Item")]
        [DisplayValue("Item")]
        Item = 0,
        [StringValue("Function")]
        [DisplayValue("Function")]
        Function = 1,
        [StringValue("FailureMode")]
        [DisplayValue("Failure Mode")]
        FailureMode = 2,
    }
}
