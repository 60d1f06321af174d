using EVRALIX.Enums;

namespace EVRALIX.DataConverters.DASH
{
    /// <summary>
    /// An enumerated type for the decision operator
    /// </summary>
    public enum DecisionOperator : byte
    {
        /// <summary>
        /// EQUAL
        /// </summary>
        [StringValue("EQ"), DisplayValue("equal")]
        EQ,

        /// <summary>
        /// LESS THAN
        /// </summary>
        [StringValue("LT"), DisplayValue("less than")]
        LT,

        /// <summary>
        /// GREATER THAN
        /// </summary>
        [StringValue("GT"), DisplayValue("greater than")]
        GT,

        /// <summary>
        /// LESS THAN OR EQUAL
        /// </summary>
        [StringValue("LE"), DisplayValue("less than or equal to")]
        LE,

        /// <summary>
        /// GREATER THAN OR EQUAL
        /// </summary>
        [StringValue("GE"), DisplayValue("greater than or equal to")]
        GE,

        /// <summary>
        /// NOT EQUAL
        /// </summary>
        [StringValue("NE"), DisplayValue("not equal")]
        NE,

        /// <summary>
        /// FIELD VALUE EXISTS
        /// </summary>
        [StringValue("EXISTS"), DisplayValue("field value exists (value is ignored)")]
        EXISTS,

        /// <summary>
        /// The value is an expression.
        /// </summary>
        [StringValue("EXPRESSION"), DisplayValue("value is an expression (key is ignored)")]
        EXPRESSION,

        /// <summary>
        /// Default decision path.
        /// </summary>
        [StringValue("DEFAULT"), DisplayValue("Default path if all conditions fail (default is a decision path with no key/operator/value specified)")]
        DEFAULT,
    }
}
