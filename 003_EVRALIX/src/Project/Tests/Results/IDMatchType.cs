/*
 * Names three ways to match by ID: by test name, by test attribute or by a reference in a file,
 * each with XML and display strings.
 */
using System;
using EVRALIX.Enums;

namespace EVRALIX.Project.Tests.Results
{
    public enum IDMatchType : byte
    {

        [StringValue("TestName")]
        [Description("Test Name")]
        TestName = 0,

        [StringValue("TestAttribute")]
        [Description("Test Attribute")]
        TestAttribute = 1,

        [StringValue("FileReference")]
        [Description("Referenced in File")]
        FileReference = 2,
    }
}
