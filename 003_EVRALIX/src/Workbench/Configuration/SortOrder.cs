/*
 * Byte sort direction: Ascending 0 and Descending 1, each with a StringValue.
 */
using EVRALIX.Enums;

namespace EVRALIX.Workbench.Configuration
{
    public enum SortOrder : byte
    {
        [StringValue("Ascending")]
        Ascending = 0,
        [StringValue("Descending")]
        Descending = 1
    }
}
