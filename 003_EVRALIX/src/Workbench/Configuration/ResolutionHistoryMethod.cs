/*
 * Three resolution history choices with implicit values 0 to 2, each labelled by a DisplayValue.
 */
using EVRALIX.Enums;

namespace EVRALIX.Workbench.Configuration
{
    public enum ResolutionHistoryMethod
    {
        [DisplayValue("Group By Quantity")]
        ByQuantity,

        [DisplayValue("By Date Range")]
        ByDateRange,

        [DisplayValue("Most Recent")]
        MostRecent,
    }
}
