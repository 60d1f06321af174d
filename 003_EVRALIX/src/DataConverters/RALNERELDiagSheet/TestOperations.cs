/*
 * Declares three enums for the RALNEREL diagnostic sheet's test operations: how a test limit is
 * described, how operations are numbered and how test steps are formatted. Each member pairs a
 * DisplayValue text with a StringValue text, and every StringValue equals its member name.
 */
using EVRALIX.Enums;
using System;

namespace EVRALIX.DataConverters.RALNERELDiagSheet
{
    public enum TestLimitDescription
    {
        [DisplayValue("None"), StringValue("None")]
        None,
        [DisplayValue("Derived From Limits"), StringValue("DerivedFromLimits")]
        DerivedFromLimits,
        [DisplayValue("Test Name"), StringValue("TestName")]
        TestName,
        [DisplayValue("Test Prompt"), StringValue("TestPrompt")]
        TestPrompt,
        [DisplayValue("Test Attribute"), StringValue("TestAttribute")]
        TestAttribute,
        /// <summary>
        /// TestDescription is shown as Test Description With Steps. TestStepFormat also has a
        /// TestDescription member, but each enum numbers its own: 5 here and 0 there.
        /// </summary>
        [DisplayValue("Test Description With Steps"), StringValue("TestDescription")]
        TestDescription,
    }

    /// <summary>
    /// None is 0 and is therefore the default value.
    /// </summary>
    public enum TestOperationsNumbering
    {
        [DisplayValue("None"), StringValue("None")]
        None,
        [DisplayValue("Derived From Test Operation"), StringValue("FromTestOperation")]
        FromTestOperation,
        [DisplayValue("Derived From Step Operation"), StringValue("FromStepOperation")]
        FromStepOperation,
    }

    public enum TestStepFormat
    {
        [DisplayValue("Test Description"), StringValue("TestDescription")]
        TestDescription,
        [DisplayValue("Numbered Step Prompts"), StringValue("NumberedStepPrompts")]
        NumberedStepPrompts,
        [DisplayValue("Numbered Step Labels"), StringValue("NumberedStepLabels")]
        NumberedStepLabels,
        [DisplayValue("Step Label - Step Prompts"), StringValue("StepLabelStepPrompts")]
        StepLabelStepPrompts,
        [DisplayValue("Numbered Step Label - Step Prompts"), StringValue("NumberedStepLabelStepPrompts")]
        NumberedStepLabelStepPrompts,
        [DisplayValue("Numbered Step Descriptions"), StringValue("NumberedStepDescriptions")]
        NumberedStepDescriptions,
    }
}
