/*
 * Byte enum choosing which diagnostic steps a script applies to, as its DisplayValue labels
 * describe; values are implicit, 0 to 5 in order.
 */
using EVRALIX.Project;
using EVRALIX.Enums;

namespace EVRALIX.Project.Scripting
{
    public enum ScriptScopeRule : byte 
    {
        [StringValue("ThisNodeOnly")]
        [DisplayValue("This step only.")]
        ThisNodeOnly,
        /// <summary>
        /// The StringValue key is Specified while the member is SpecifiedSteps.
        /// </summary>
        [StringValue("Specified")]
        [DisplayValue("Specified diagnostic steps.")]
        SpecifiedSteps,
        [StringValue("AllSucceeding")]
        [DisplayValue("This step and succeeding steps.")]
        AllSucceeding,
        /// <summary>
        /// Unlike AllSucceeding, this leaves out the current step.
        /// </summary>
        [StringValue("OnlySucceeding")]
        [DisplayValue("Not this step but all succeeding steps.")]
        OnlySucceeding,
        [StringValue("PassingSteps")]
        [DisplayValue("This step and succeeding steps on passing side of this step.")]
        PassingSteps,
        [StringValue("FailingSteps")]
        [DisplayValue("This step and succeeding steps on failing side of this step.")]
        FailingSteps,
    }
}
