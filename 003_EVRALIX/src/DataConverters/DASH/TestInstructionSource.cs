using System;
using System.Linq;
using EVRALIX.Enums;

namespace EVRALIX.DataConverters.DASH
{
    /// <summary>
    /// An enumerated type for the source of test instructions.
    /// </summary>
    public enum TestInstructionSource
    {
        /// <summary>
        /// Retrieve test instructions from the test description.
        /// </summary>
        [StringValue("TestDescription"), DisplayValue("Test Description")]
        TestDescription,

        /// <summary>
        /// Retrieve test instructions from test attributes.
        /// </summary>
        [StringValue("TestAttribute"), DisplayValue("Test Attribute")]
        TestAttribute
    }
}
