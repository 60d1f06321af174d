/*
 * Byte enum selecting the outcome for coverage: Pass 0, Fail 1.
 */
using EVRALIX.Enums;

namespace EVRALIX.Project.Tests
{
    public enum CoverageType : byte
    {
        [StringValue("Pass")]
        Pass = 0,
        [StringValue("Fail")]
        Fail = 1,
    }
}
