/*
 * Comparison operators that an expression applies to an entered value; each member has a short
 * StringValue code and a DisplayValue label, and ExpressionValue.Evaluate switches on the member
 * to choose the test, returning false for NotSpecified.
 */
using System;

using EVRALIX.Enums;

namespace EVRALIX.Project.Tests
{
    public enum ExpressionOperator : int
    {
        [StringValue("NotSpecified")]
        [DisplayValue("Not Specified")]
        NotSpecified = 0,
        [StringValue("EQ")]
        [DisplayValue("equal")]
        EQ = 1,
        [StringValue("LT")]
        [DisplayValue("less than")]
        LT = 2,
        [StringValue("GT")]
        [DisplayValue("greater than")]
        GT = 3,
        [StringValue("LE")]
        [DisplayValue("less than or equal to")]
        LE = 4,
        [StringValue("GE")]
        [DisplayValue("greater than or equal to")]
        GE = 5,
        [StringValue("NE")]
        [DisplayValue("not equal")]
        NE = 6,
        /// <summary>
        /// Passes for any non-blank entry; a blank entry is reported as unknown before this test is
        /// reached.
        /// </summary>
        [StringValue("EXISTS")]
        [DisplayValue("field value exists (value is ignored)")]
        EXISTS = 7,
        [StringValue("EVALUATE")]
        [DisplayValue("Seperately evaluate the values of an array")]
        EVALUATE = 8,
        [StringValue("RANGE")]
        [DisplayValue("Values are within specified range.")]
        RANGE = 9,
        /// <summary>
        /// Passes when the value lies within DLimit1 plus or minus DLimit2; nominal 5 with
        /// tolerance 0.5 accepts 4.5 to 5.5.
        /// </summary>
        [StringValue("NOM_TOL")]
        [DisplayValue("Values are within specified tolerance.")]
        NOM_TOL = 10,
        [StringValue("NOM_PER")]
        [DisplayValue("Values are with specified percent tolerance.")]
        NOM_PER = 11,
        /// <summary>
        /// Bits set in DLimit2 are ignored: entry 6 against limit 4 with mask 2 passes, since 6|2
        /// and 4|2 are both 6.
        /// </summary>
        [StringValue("BIN_COMP")]
        [DisplayValue("Binary compare")]
        BIN_COMP = 12,
        [StringValue("STRING_COMP")]
        [DisplayValue("String compare")]
        STRING_COMP = 13,
        [StringValue("PASS_FAIL")]
        [DisplayValue("Seperately evaluate the values of an array")]
        PASS_FAIL = 14,
    }
}
