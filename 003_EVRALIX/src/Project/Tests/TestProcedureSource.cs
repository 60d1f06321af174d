/*
 * Int enum for where test procedure text comes from; members carry a Description attribute instead
 * of a DisplayValue label.
 */
using System;

using EVRALIX.Enums;

namespace EVRALIX.Project.Tests
{
    public enum TestProcedureSource : int
    {
        [StringValue("TestDescription")]
        [Description("Test Description")]
        TestDescription = 0,
        [StringValue("TestAttribute")]
        [Description("Test Attribute")]
        TestAttribute = 1,
    }
}
