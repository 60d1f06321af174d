/*
 * Names three ways to match a test: by name, by attribute or by ID, each with XML and display
 * strings.
 */
using System;
using EVRALIX.Enums;

namespace EVRALIX.Project.Tests.Results
{
    public enum MatchType : byte
    {

        [StringValue("TestName")]
        [Description("Test Name")]
        TestName = 0,

        [StringValue("TestAttribute")]
        [Description("Test Attribute")]
        TestAttribute = 1,

        [StringValue("TestID")]
        [Description("Test ID")]
        TestID = 2,
    }
}
