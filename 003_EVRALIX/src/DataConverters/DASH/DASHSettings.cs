/*
 * Declares the option enums for the DASH converter settings: converter type, condition operator,
 * condition source, path type, alert type and how ambiguities are updated. Each member pairs a
 * StringValue text with a DisplayValue text, and some also carry a Description. Every StringValue
 * matches its member name except in ConditionSource. ConditionOperator and AlertType are
 * byte-backed.
 */
using System;
using System.Collections.Generic;
using EVRALIX.Enums;

namespace EVRALIX.DataConverters.DASH
{
    public enum DASHConverterType
    {
        [DisplayValue("Test Implementation"), StringValue("TestImplementation")]
        TestImplementation,
        [DisplayValue("Attributes"), StringValue("Attributes")]
        Attributes,
    }

    /// <summary>
    /// Backed by byte, so NotSpecified is 0 and EXPRESSION is 8; because NotSpecified is 0, it is
    /// also the type's default value.
    /// </summary>
    public enum ConditionOperator : byte
    {
        [StringValue("NotSpecified"), DisplayValue("Not Specified")]
        NotSpecified,
        [StringValue("EQ"), DisplayValue("equal")]
        EQ,
        [StringValue("LT"), DisplayValue("less than")]
        LT,
        [StringValue("GT"), DisplayValue("greater than")]
        GT,
        [StringValue("LE"), DisplayValue("less than or equal to")]
        LE,
        [StringValue("GE"), DisplayValue("greater than or equal to")]
        GE,
        [StringValue("NE"), DisplayValue("not equal")]
        NE,
        [StringValue("EXISTS"), DisplayValue("field value exists (value is ignored)")]
        EXISTS,
        [StringValue("EXPRESSION"), DisplayValue("value is an expression (key is ignored)")]
        EXPRESSION,
    }

    /// <summary>
    /// Here the StringValue texts, Test and Field, differ from the member names, so the StringValue
    /// cannot be derived from the member name.
    /// </summary>
    public enum ConditionSource
    {
        [StringValue("Test"), DisplayValue("Single Text Attribute"), Description("A single test attribute that contains the full condition expression as text.")]
        TestTextAttribute,
        [StringValue("Field"), DisplayValue("Multiple Field Attributes"), Description("Multiple test attribute where each attribute contains one field of the expression.")]
        TestFieldAttributes,
    }

    /// <summary>
    /// Member names are lower-case and equal both their StringValue and DisplayValue texts.
    /// </summary>
    public enum DASHPathType
    {
        [StringValue("next"), DisplayValue("next")]
        next,
        [StringValue("binary"), DisplayValue("binary")]
        binary,
    }

    /// <summary>
    /// Also byte-backed, with NotSpecified = 0 as the default value, followed by NOTE, WARNING and
    /// CAUTION as 1 to 3.
    /// </summary>
    public enum AlertType : byte
    {
        [StringValue("NotSpecified"), DisplayValue("Not Specified")]
        NotSpecified,
        [StringValue("NOTE"), DisplayValue("NOTE")]
        NOTE,
        [StringValue("WARNING"), DisplayValue("WARNING")]
        WARNING,
        [StringValue("CAUTION"), DisplayValue("CAUTION")]
        CAUTION,
    }

    /// <summary>
    /// The five members are numbered 0 to 4, so DoNotUpdate, as 0, is the default value; two of the
    /// Description texts are built from concatenated literals.
    /// </summary>
    public enum AmbiguityUpdate
    {
        [StringValue("DoNotUpdate"), DisplayValue("Do Not Update"), Description("Do not update ambiguities.")]
        DoNotUpdate,
        [StringValue("UpdateDeltaItems"), DisplayValue("Update Changed Items"), Description("Update only the changes to the suspected items using the Set/Remove Ambiguity shapes." +
            "  Fault Codes will be updated using the Set/Remove Fault Code shapes.")]
        UpdateDeltaItems,
        [StringValue("UpdateDeltaFaultCodes"), DisplayValue("Update Changed Fault Codes"),
            Description("Update only changes to suspected fault codes.  One set/remove ambiguity shape will be included for each fault code set or removed.")]
        UpdateDeltaFaultCodes,
        [StringValue("FullItemList"), DisplayValue("Full Item List"), Description("Uses one Set Ambiguity shape to list the items and one Add Fault Filters")]
        FullItemList,
        [StringValue("FullFaultCodeList"), DisplayValue("Full Fault Code List"), Description("List all suspected fault groups.")]
        FullFaultCodeList,
    }
}
