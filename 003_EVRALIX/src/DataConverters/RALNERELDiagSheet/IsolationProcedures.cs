/*
 * Declares the source-selection enums for the RALNEREL diagnostic sheet's isolation procedures:
 * where a test prompt, an outcome prompt, the procedure author, conditions, FC, task, title and
 * required resources are taken from. Every member carries a DisplayValue text and a StringValue
 * text, and each StringValue equals its member name. As a result, Enum.Parse on a StringValue text
 * yields the same member.
 */
using EVRALIX.Enums;

namespace EVRALIX.DataConverters.RALNERELDiagSheet
{
    public enum IsolationTestPromptSource
    {
        [DisplayValue("Test Prompt"), StringValue("TestPrompt")]
        TestPrompt,
        [DisplayValue("Test Name"), StringValue("TestName")]
        TestName,
        [DisplayValue("Test Attribute"), StringValue("TestAttribute")]
        TestAttribute,
    }

    /// <summary>
    /// OutcomeDescField is shown as Outcome Description Field, while its StringValue keeps the
    /// short form.
    /// </summary>
    public enum OutcomePromptType
    {
        [DisplayValue("Outcome Name Field"), StringValue("OutcomeNameField")]
        OutcomeNameField,
        [DisplayValue("Outcome Description Field"), StringValue("OutcomeDescField")]
        OutcomeDescField,
    }

    /// <summary>
    /// DesignContact, as 0, is the default value here. The Design and Procedure Test member names
    /// recur in the enums below, but each enum numbers them independently; for example,
    /// DesignAttribute is 1 here but 0 in ProcedureConditionSource.
    /// </summary>
    public enum ProcedureAuthorSource
    {
        [DisplayValue("Design Contact"), StringValue("DesignContact")]
        DesignContact,
        [DisplayValue("Design Attribute"), StringValue("DesignAttribute")]
        DesignAttribute,
        [DisplayValue("Procedure Test Attribute"), StringValue("ProcedureTestAttribute")]
        ProcedureTestAttribute,
        [DisplayValue("Explicitly Defined"), StringValue("ExplicitlyDefined")]
        ExplicitlyDefined,
    }

    public enum ProcedureConditionSource
    {
        [DisplayValue("Design Attribute"), StringValue("DesignAttribute")]
        DesignAttribute,
        [DisplayValue("Combined Test Pre-Conditions"), StringValue("CombinedTestPreConditions")]
        CombinedTestPreConditions,
        [DisplayValue("Procedure Test Pre-Conditions"), StringValue("ProcedureTestPreConditions")]
        ProcedureTestPreConditions,
        [DisplayValue("Procedure Test Attribute"), StringValue("ProcedureTestAttribute")]
        ProcedureTestAttribute,
        [DisplayValue("Explicitly Defined"), StringValue("ExplicitlyDefined")]
        ExplicitlyDefined,
    }

    /// <summary>
    /// CombinedTestAttributes is displayed in the singular, as Combined Test Attribute, while its
    /// StringValue and member name are plural.
    /// </summary>
    public enum ProcedureFCSource
    {
        [DisplayValue("Design Attribute"), StringValue("DesignAttribute")]
        DesignAttribute,
        [DisplayValue("Procedure Test Attribute"), StringValue("ProcedureTestAttribute")]
        ProcedureTestAttribute,
        [DisplayValue("Combined Test Attribute"), StringValue("CombinedTestAttributes")]
        CombinedTestAttributes,
        [DisplayValue("Fault Group Attribute"), StringValue("FaultGroupAttribute")]
        FaultGroupAttribute,
        [DisplayValue("Explicitly Defined"), StringValue("ExplicitlyDefined")]
        ExplicitlyDefined,
    }

    public enum ProcedureTaskSource
    {
        [DisplayValue("Design Name"), StringValue("DesignName")]
        DesignName,
        [DisplayValue("Design Attribute"), StringValue("DesignAttribute")]
        DesignAttribute,
        [DisplayValue("Procedure Test Attribute"), StringValue("ProcedureTestAttribute")]
        ProcedureTestAttribute,
        [DisplayValue("Explicitly Defined"), StringValue("ExplicitlyDefined")]
        ExplicitlyDefined,
    }

    /// <summary>
    /// Unlike the other enums here that have ExplicitlyDefined, this one does not place it last. It
    /// is 2, followed by ProcedureTestName, ProcedureTestPrompt and ProcedureTestAttribute as 3 to
    /// 5, so the number for the same option differs between enums.
    /// </summary>
    public enum ProcedureTitleSource
    {
        [DisplayValue("Design Name"), StringValue("DesignName")]
        DesignName,
        [DisplayValue("Design Attribute"), StringValue("DesignAttribute")]
        DesignAttribute,
        [DisplayValue("Explicitly Defined"), StringValue("ExplicitlyDefined")]
        ExplicitlyDefined,
        [DisplayValue("Procedure Test Name"), StringValue("ProcedureTestName")]
        ProcedureTestName,
        [DisplayValue("Procedure Test Prompt"), StringValue("ProcedureTestPrompt")]
        ProcedureTestPrompt,
        [DisplayValue("Procedure Test Attribute"), StringValue("ProcedureTestAttribute")]
        ProcedureTestAttribute,
    }

    public enum RequiredResourcesSource
    {
        [DisplayValue("Design Attribute"), StringValue("DesignAttribute")]
        DesignAttribute,
        [DisplayValue("All Test Resources"), StringValue("AllTestResources")]
        AllTestResources,
        [DisplayValue("Explicitly Defined"), StringValue("ExplicitlyDefined")]
        ExplicitlyDefined,
    }
}
