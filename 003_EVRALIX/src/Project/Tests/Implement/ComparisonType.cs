/*
 * Lists the kinds of limit comparison, each tagged with a StringValue text form and a DisplayValue
 * description.
 */
using System;

using EVRALIX.Enums;

namespace EVRALIX.Project.Tests.Implement
{
    /// <summary>
    /// Backed by a byte with explicit numbers, so each kind keeps its numeric value regardless of
    /// declaration order; Unspecified is 0, the default for an unset field.
    /// </summary>
    public enum ComparisonType : byte
    {
        [StringValue("Unspecified")]
        [DisplayValue("<Unspecified>")]
        Unspecified = 0,
        [StringValue("Arithmetic")]
        [DisplayValue("The measure value must conform to the specified arthmetic expression.")]
        Arithmetic = 1,
        [StringValue("Range")]
        [DisplayValue("The measured value must be between an upper and lower limit.")]
        Range = 2,
        [StringValue("PlusMinus")]
        [DisplayValue("The measured value must equal the specified value within a tolerance.")]
        PlusMinus = 3,
        [StringValue("BinaryCompare")]
        [DisplayValue("The measured and a mask must equal the specified value and mask.")]
        BinaryCompare = 4,
        [StringValue("StringCompare")]
        [DisplayValue("The measured value must equal the specified string value.")]
        StringCompare = 5,
        [StringValue("Expression")]
        [DisplayValue("The return value is tool express.")]
        Expression = 6,
        [StringValue("Exists")]
        [DisplayValue("The return value exists (not null).")]
        Exists = 7,
    }
}
