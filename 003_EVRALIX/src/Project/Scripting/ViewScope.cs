/*
 * Int enum for how far a view applies: this step only (0) or all succeeding steps (1).
 */
using EVRALIX.Enums;

namespace EVRALIX.Project.Scripting
{
    public enum ViewScope : int
    {
        [StringValue("ThisStepOnly")]
        [DisplayValue("This Step Only")]
        ThisStepOnly = 0,
        [StringValue("AllSucceedingSteps")] 
        [DisplayValue("All Succeeding Steps")]
        AllSucceedingSteps = 1,
    }
}
