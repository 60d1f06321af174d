/*
 * Byte enum of test filters with fixed values 0 to 4; each member has a DisplayValue label and a
 * StringValue key equal to its name.
 */
using EVRALIX.Enums;

namespace EVRALIX.Project.Tests
{
    public enum TestFilterMethod : byte
    {
        [DisplayValue("All Tests")]
        [StringValue("AllTests")]
        AllTests = 0,
        [DisplayValue("All Tests In Sequence")]
        [StringValue("AllTestsInSequence")]
        AllTestsInSequence = 1,
        /// <summary>
        /// Unperformed tests can be filtered within the sequence (2) or across all tests (3).
        /// </summary>
        [DisplayValue("Unperformed Tests In Sequence")]
        [StringValue("UnperformedTestsInSequence")]
        UnperformedTestsInSequence = 2,
        [DisplayValue("All Unperformed Tests")]
        [StringValue("AllUnperformedTests")]
        AllUnperformedTests = 3,
        [DisplayValue("Performed Tests")]
        [StringValue("PerformedTests")]
        PerformedTests = 4,
    }
}
