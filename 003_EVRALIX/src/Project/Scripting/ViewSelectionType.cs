/*
 * Int enum with fixed values 0 to 3 for how a view is chosen, running from the selected view alone
 * through next-available and highest-probability choices within a category.
 */
using System.ComponentModel;

using EVRALIX.Enums;

namespace EVRALIX.Project.Scripting
{
    public enum ViewSelectionType : int
    {
        [StringValue("SelectedOnly")]
        [DisplayValue("Selected View Only")]
        SelectedOnly = 0,
        [StringValue("NextAvailable")]
        [DisplayValue("Next Available View Within Category")]
        NextAvailable = 1,
        [StringValue("HighProbability")]
        [DisplayValue("View Within Category with Highest Probability")]
        HighProbability = 2,
        /// <summary>
        /// Combines the next-available and highest-probability rules.
        /// </summary>
        [StringValue("NextHighProbability")]
        [DisplayValue("Next Available View Within Category with Highest Probability")]
        NextHighProbability = 3,
    }
}
