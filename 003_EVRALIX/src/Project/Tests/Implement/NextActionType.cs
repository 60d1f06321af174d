/*
 * Byte enum for what comes next, with fixed values 0 to 7; the StringValue keys are lowercase and
 * some contain spaces, such as next step.
 */
using System;

using EVRALIX.Enums;

namespace EVRALIX.Project.Tests.Implement
{
    public enum NextActionType : byte
    {
        /// <summary>
        /// Unspecified is 0, the default value of the type.
        /// </summary>
        [StringValue("unspecified")]
        [DisplayValue("Unspecified")]
        Unspecified = 0,
        [StringValue("next step")]
        [DisplayValue("Next Step")]
        NextStep = 1,
        [StringValue("next action")]
        [DisplayValue("Next Action")]
        NextAction = 2,
        [StringValue("action")]
        [DisplayValue("Action")]
        Action = 3,
        /// <summary>
        /// ThisTest (4) and Test (5) are separate choices, as are NextAction (2) and Action (3).
        /// </summary>
        [StringValue("this test")]
        [DisplayValue("This Test")]
        ThisTest = 4,
        [StringValue("test")]
        [DisplayValue("Test")]
        Test = 5,
        [StringValue("user")]
        [DisplayValue("User")]
        User = 6,
        [StringValue("return")]
        [DisplayValue("Return")]
        Return = 7,
    }
}
