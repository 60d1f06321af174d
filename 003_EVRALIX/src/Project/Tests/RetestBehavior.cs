/*
 * Choices for which earlier test results are reset to unknown when testing is repeated, ranging
 * from only the last failed test, through tests back to the last failed or detection test, up to
 * all tests; each member carries a code string and a display label.
 */
using EVRALIX.Enums;

namespace EVRALIX.Project.Tests
{
    public enum RetestBehavior : int
    {
        [StringValue("ResetLastFailedTestAsUnknown")]
        [DisplayValue("Reset last failed test as unknown.")]
        ResetLastFailedTestAsUnknown = 0,
        [StringValue("ResetAllFailedTestsToLastDetectionTestAsUnknown")]
        [DisplayValue("Reset all failed tests to last detection test as unknown.")]
        ResetAllFailedTestsToLastDetectionTestAsUnknown = 1,
        [StringValue("ResetAllTestsToLastFailedTestAsUnknown")]
        [DisplayValue("Reset all tests to last failed test as unknown.")]
        ResetAllTestsToLastFailedTestAsUnknown = 2,
        [StringValue("ResetAllTestsToLastFailedDetectionTestAsUnknown")]
        [DisplayValue("Reset all tests to last failed detection test as unknown.")]
        ResetAllTestsToLastFailedDetectionTestsAsUnknown = 3,
        [StringValue("ResetAllTests")]
        [DisplayValue("Reset all tests.")]
        ResetAllTests = 4,
    }
}
