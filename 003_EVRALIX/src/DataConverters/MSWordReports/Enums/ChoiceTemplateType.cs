namespace EVRALIX.DataConverters.MSWordReports.Enums
{
    /// <summary>
    /// An enumerated type for the choice template types.
    /// </summary>
    public enum ChoiceTemplateType
    {
        /// <summary>
        /// The type has not been specified.
        /// </summary>
        Unspecified,

        /// <summary>
        /// The type is a test step.
        /// </summary>
        TestStep,

        /// <summary>
        /// The type is a diagnostic procedure step.
        /// </summary>
        DiagnosticProcedureStep,

        /// <summary>
        /// The type is a fault group step.
        /// </summary>
        FaultGroupStep,

        /// <summary>
        /// The type is a pass step.
        /// </summary>
        PassStep,

        /// <summary>
        /// The type is a fail step with an outcome.
        /// </summary>
        FailStepWithOutcome,

        /// <summary>
        /// The type is an attribute value.
        /// </summary>
        AttributeValue
    }
}
