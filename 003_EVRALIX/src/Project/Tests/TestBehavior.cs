/*
 * Int enum of test behaviors with fixed values 0 to 8. Each member pairs a StringValue key equal
 * to its name with a DisplayValue that describes it, and Normal is 0, the default.
 */
using EVRALIX.Enums;

namespace EVRALIX.Project.Tests
{
    public enum TestBehavior : int
    {
        [StringValue("Normal")]
        [DisplayValue("Normal Test Behavior")]
        Normal = 0,
        [StringValue("ConfigurationTest")]
        [DisplayValue("Configuration Test")]
        ConfigurationTest = 1,
        /// <summary>
        /// Per the labels, RepairTest means repair and retest, while RepairOnly means repair and
        /// move on to the next pass test.
        /// </summary>
        [StringValue("RepairTest")]
        [DisplayValue("Repair and Retest")]
        RepairTest = 2,
        [StringValue("RepairOnly")]
        [DisplayValue("Repair and move to next pass test.")]
        RepairOnly = 3,
        [StringValue("ValidationTest")]
        [DisplayValue("Proves good last failed test when test passes.")]
        ValidationTest = 4,
        /// <summary>
        /// Three value-based kinds follow: an entered value against the outcome expression, a
        /// choice from a checklist attribute, and an entered value against test limits.
        /// </summary>
        [StringValue("ValueEntry")]
        [DisplayValue("Evaluate entered value against outcome expression.")]
        ValueEntry = 5,
        [StringValue("ValueSelection")]
        [DisplayValue("Select result value from checklist attribute.")]
        ValueSelection = 6,
        [StringValue("ValueLimitsEntry")]
        [DisplayValue("Evaluate entered value against test limits.")]
        ValueLimitsEntry = 7,
        [StringValue("CommandTest")]
        [DisplayValue("The test is a remote command to a test station.")]
        CommandTest = 8,
    }
}
