/*
 * Names three ways ATML results are matched to tests, each carrying an XML string and a display
 * description.
 */
using EVRALIX.Enums;

namespace EVRALIX.Project.Tests.Results
{
    public enum ATMLMatchType : byte
    {

        [StringValue("TestName")]
        [Description("Test Name")]
        TestName = 0,

        [StringValue("TestID")]
        [Description("Test ID")]
        TestID = 1,

        [StringValue("TestReferenceID")]
        [Description("Test Reference ID")]
        TestReferenceID = 2,

    }
}
