/*
 * Gives the choices for which parent items a selection covers: all of them, those of one category,
 * or only the selected one.
 */
using EVRALIX.Enums;

namespace EVRALIX.DataConverters.MSWordReports.Enums
{
    /// <summary>
    /// Enum representing data selection criteria.
    /// </summary>
    public enum DataSelection
    {
        /// <summary>
        /// AllParentItems is 0, so it is the default value.
        /// </summary>
        [StringValue("AllParentItems")]
        [DisplayValue("All parent items.")]
        AllParentItems = 0,

        [StringValue("ParentItemByCategory")]
        [DisplayValue("Parent items for the specfiec category.")]
        ParentItemByCategory = 1,

        [StringValue("SelectedParentItem")]
        [DisplayValue("Only the selected parent item.")]
        SelectedParentItem = 2,
    }
}
