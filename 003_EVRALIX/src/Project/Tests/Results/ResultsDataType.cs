using System;
using EVRALIX.Enums;

namespace EVRALIX.Project.Tests.Results
{
    /// <summary>
    /// Results data type provides a the data type of the collected results.
    /// </summary>
    /// <remarks>
    /// The types listed here are the ATML eTest 1.1 results data type enumerations
    /// used to define the data types of the results collected and exported to ATML
    /// test results documents. These values do not match the numeric and string types
    /// that are used by Excel, Avalonia, or other applications.
    /// </remarks>
    public enum ResultsDataType
    {

        /// <summary>
        /// Unspecified Data Type.
        /// </summary>
        [StringValue("Unspecified")]
        [Description("Unspecified Data Type.")]
        Unspecified = 0,

        /// <summary>
        /// A logical 1 bit boolean of 0 or 1.
        /// </summary>
        [StringValue("BIT_Boolean")]
        [Description("A logical 1 bit boolean of 0 or 1.")]
        BIT_Boolean = 1,

        /// <summary>
        /// A true or false string is used for a boolean type value.
        /// </summary>
        [StringValue("String_Boolean")]
        [Description("A string boolean of \"TRUE\" or \"FALSE\".")]
        String_Boolean = 2,

        /// <summary>
        /// A signed 8-bit integer.
        /// </summary>
        [StringValue("SByte")]
        [Description("A signed 8-bit integer.")]
        SByte = 3,

        /// <summary>
        /// An unsigned 8-bit integer.
        /// </summary>
        [StringValue("Byte")]
        [Description("An unsigned 8-bit integer.")]
        Byte = 4,

        /// <summary>
        /// A signed 16-bit integer.
        /// </summary>
        [StringValue("Int16")]
        [Description("A signed 16-bit integer.")]
        Int16 = 5,

        /// <summary>
        /// An unsigned 16-bit integer.
        /// </summary>
        [StringValue("UInt16")]
        [Description("An unsigned 16-bit integer.")]
        UInt16 = 6,

        /// <summary>
        /// A signed 32-bit integer.
        /// </summary>
        [StringValue("Int32")]
        [Description("A signed 32-bit integer.")]
        Int32 = 7,

        /// <summary>
        /// An unsigned 32-bit integer.
        /// </summary>
        [StringValue("UInt32")]
        [Description("An unsigned 32-bit integer.")]
        UInt32 = 8,

        /// <summary>
        /// A single-precision floating-point number.
        /// </summary>
        [StringValue("Single")]
        [Description("A single-precision floating-point number.")]
        Single = 9,

        /// <summary>
        /// A double-precision floating-point number.
        /// </summary>
        [StringValue("Double")]
        [Description("A double-precision floating-point number.")]
        Double = 10,

        /// <summary>
        /// A UTF-16 Unicode String.
        /// </summary>
        [StringValue("String")]
        [Description("A UTF-16 Unicode String.")]
        String = 11,

    }
}
