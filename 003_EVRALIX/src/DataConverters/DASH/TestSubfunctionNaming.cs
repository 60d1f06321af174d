using System;
using System.Linq;
using EVRALIX.Enums;

namespace EVRALIX.DataConverters.DASH
{
    /// <summary>
    /// An enumerated type for the test naming options.
    /// </summary>
    public enum TestSubfunctionNaming : byte
    {
        /// <summary>
        /// Create a subfunction using the test name.
        /// </summary>
        [StringValue("TestName"), DisplayValue("Test Name"), Description("Subfunction names are generated from the test name.")]
        TestName,

        /// <summary>
        /// Create a subfunction using a test attribute value.
        /// </summary>
        [StringValue("TestAttribute"), DisplayValue("Test Attribute"), Description("Subfunction names are generated from a test attribute value.")]
        TestAttribute,

        /// <summary>
        /// Create a subfunction using a sequence.
        /// </summary>
        [StringValue("Sequence"), DisplayValue("Sequence"), Description("Subfunction names are generated from a sequence.")]
        Sequence
    }
}
