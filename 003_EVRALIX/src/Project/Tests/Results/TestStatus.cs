/*
 * Byte-backed test outcome states with stored strings only and no display labels; Passed is zero.
 */
using EVRALIX.Enums;

namespace EVRALIX.Project.Tests.Results
{
    public enum TestStatus : byte
    {
        [StringValue("Passed")]
        Passed = 0,

        [StringValue("Failed")]
        Failed = 1,

        [StringValue("Skipped")]
        Skipped = 2,

        [StringValue("Performed")]
        Performed = 3,

        [StringValue("NotPerformed")]
        NotPerformed = 4,
    }
}
