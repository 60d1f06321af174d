using EVRALIX.Enums;

namespace EVRALIX.Workbench.Configuration
{
    /// <summary>
    /// How to sort tests
    /// </summary>
    public enum SortTestsBy : byte
    {
        /// <summary>
        /// Sort tests by probability
        /// </summary>
        [DisplayValue("Probability")]
        [StringValue("Probability")]
        Probability,
        /// <summary>
        /// Sort tests by test name
        /// </summary>
        [DisplayValue("Test Name")]
        [StringValue("TestName")]
        TestName,
        /// <summary>
        /// Sort test by test attribute choice
        /// </summary>
        [DisplayValue("Test Attribute")]
        [StringValue("Attribute")]
        Attribute
    }
}
