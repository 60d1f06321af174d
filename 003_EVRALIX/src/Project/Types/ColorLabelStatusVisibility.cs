/*
 * Whether color label status is shown: Never, which is zero, or Always.
 */
using EVRALIX.Enums;

namespace EVRALIX.Project.Types
{
    public enum ColorLabelStatusVisibility
    {
        [DisplayValue("Never")]
        Never = 0,

        [DisplayValue("Always")]
        Always = 1,
    }
}
