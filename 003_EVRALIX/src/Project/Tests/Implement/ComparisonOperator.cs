/*
 * Byte enum of comparison operators, with fixed values 0 to 5; each has a short StringValue code
 * and a DisplayValue phrase.
 */
using EVRALIX.Enums;

namespace EVRALIX.Project.Tests.Implement
{
    public enum ComparisonOperator : byte
    {
        /// <summary>
        /// Unspecified is 0, the default, so an unset operator shows as &lt;Unspecified&gt; rather
        /// than as EQ.
        /// </summary>
        [StringValue("Unspecified")]
        [DisplayValue("<Unspecified>")]
        Unspecified = 0,
        [StringValue("EQ")]
        [DisplayValue("equal to")]
        EQ = 1,
        [StringValue("LT")]
        [DisplayValue("less than")]
        LT = 2,
        [StringValue("GT")]
        [DisplayValue("greater than")]
        GT = 3,
        [StringValue("LTE")]
        [DisplayValue("less than or equal to")]
        LTE = 4,
        [StringValue("GTE")]
        [DisplayValue("greater than or equal to")]
        GTE = 5,
    }
}
