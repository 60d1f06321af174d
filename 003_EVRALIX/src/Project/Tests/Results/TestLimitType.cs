/*
 * Byte-backed kinds of limit check a test applies, from none through bounds, classification and
 * boolean to outcome matching.
 */
using System;
using EVRALIX.Enums;

namespace EVRALIX.Project.Tests.Results
{
    public enum TestLimitType : byte
    {
        /// <summary>
        /// None is zero, so an unset field means no limit check.
        /// </summary>
        [StringValue("None")]
        [DisplayValue("None")]
        None = 0,

        [StringValue("UpperAndLower")]
        [DisplayValue("Upper And Lower Limit")]
        UpperAndLower = 1,

        [StringValue("UpperOnly")]
        [DisplayValue("Upper Limit Only")]
        UpperOnly = 2,

        [StringValue("LowerOnly")]
        [DisplayValue("Lower Limit Only")]
        LowerOnly = 3,

        [StringValue("Classification")]
        [DisplayValue("Classification")]
        Classification = 4,

        [StringValue("Other")]
        [DisplayValue("Other")]
        Other = 5,

        [StringValue("Boolean")]
        [DisplayValue("Boolean")]
        Boolean = 6,

        /// <summary>
        /// The two outcome members compare against a failing or a passing outcome, as their display
        /// labels spell out.
        /// </summary>
        [StringValue("FailureOutcome")]
        [DisplayValue("Match Failure Outcome")]
        FailureOutcome = 7,

        [StringValue("PassingOutcome")]
        [DisplayValue("Match Passing Outcome")]
        PassingOutcome = 8,

    }
}
