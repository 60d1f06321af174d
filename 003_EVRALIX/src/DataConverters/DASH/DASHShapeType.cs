using EVRALIX.Enums;

namespace EVRALIX.DataConverters.DASH
{
    /// <summary>
    /// An enumerated type for the various DASH shapes.
    /// </summary>
    public enum DASHShapeType
    {
        /// <summary>
        /// The shape has not been specified.
        /// </summary>
        [StringValue("NotSpecified"), DisplayValueAttribute("Not Specified"), Description("")]
        NotSpecified,

        /// <summary>
        /// A fault filter shape.
        /// </summary>
        [StringValue("AddFaultFilters"), DisplayValueAttribute("Add Fault Filters"), Description("")]
        AddFaultFilters,

        /// <summary>
        /// An add fault codes shape.
        /// </summary>
        [StringValue("AddFaultCodes"), DisplayValueAttribute("Add Fault Codes"), Description("")]
        AddFaultCodes,

        /// <summary>
        /// An add fault shape.
        /// </summary>
        [StringValue("AddFaultShape"), DisplayValueAttribute("Add Fault Shape"), Description("")]
        AddFaultShape,

        /// <summary>
        /// An add IETM shape.
        /// </summary>
        [StringValue("AddIETMShape"), DisplayValueAttribute("Add IETM Shape"), Description("")]
        AddIETMShape,

        /// <summary>
        /// An add maintenance link shape.
        /// </summary>
        [StringValue("AddMaintenanceLink"), DisplayValueAttribute("Add Mainteance Link Shape"), Description("")]
        AddMaintenanceLink,

        /// <summary>
        /// An alert shape.
        /// </summary>
        [StringValue("AlertShape"), DisplayValueAttribute("Alert Shape"), Description("")]
        AlertShape,

        /// <summary>
        /// A clear fault filters shape.
        /// </summary>
        [StringValue("ClearFaultFilters"), DisplayValueAttribute("Clear Fault Filters"), Description("")]
        ClearFaultFilters,

        /// <summary>
        /// A clear faults shape.
        /// </summary>
        [StringValue("ClearFaultsShape"), DisplayValueAttribute("Clear Faults Shape"), Description("")]
        ClearFaultsShape,

        /// <summary>
        /// A comment shape.
        /// </summary>
        [StringValue("Comment"), DisplayValueAttribute("Comment"), Description("")]
        Comment,

        /// <summary>
        /// A commit actions shape.
        /// </summary>
        [StringValue("CommitActionsShape"), DisplayValueAttribute("Commit Actions Shape"), Description("")]
        CommitActionsShape,

        /// <summary>
        /// A data entry shape.
        /// </summary>
        [StringValue("DataEntryShape"), DisplayValueAttribute("Data Entry Shape"), Description("")]
        DataEntryShape,

        /// <summary>
        /// A data decision shape.
        /// </summary>
        [StringValue("DataDecisionShape"), DisplayValueAttribute("Data Decision Shape"), Description("")]
        DataDecisionShape,

        /// <summary>
        /// A decision switch shape.
        /// </summary>
        [StringValue("DecisionSwitchShape"), DisplayValueAttribute("Decision Switch Shape"), Description("")]
        DecisionSwitchShape,

        /// <summary>
        /// A FIT restart shape.
        /// </summary>
        [StringValue("FITRestartShape"), DisplayValueAttribute("FIT Restart Shape"), Description("")]
        FITRestartShape,

        /// <summary>
        /// A IBIT decision shape.
        /// </summary>
        [StringValue("IBITDecisionShape"), DisplayValueAttribute("IBIT Decision Shape"), Description("")]
        IBITDecisionShape,

        /// <summary>
        /// An informational statement shape.
        /// </summary>
        [StringValue("InformationalStatementShape"), DisplayValueAttribute("Informational Statement Shape"), Description("")]
        InformationalStatementShape,

        /// <summary>
        /// A maintenance mode shape.
        /// </summary>
        [StringValue("MaintenanceModeShape"), DisplayValueAttribute("Maintenance Mode Shape"), Description("")]
        MaintenanceModeShape,

        /// <summary>
        /// A modify fault details shape.
        /// </summary>
        [StringValue("ModifyFaultDetailsShape"), DisplayValueAttribute("Modify Fault Details Shape"), Description("")]
        ModifyFaultDetailsShape,

        /// <summary>
        /// A remove ambiguity shape.
        /// </summary>
        [StringValue("RemoveAmbiguityShape"), DisplayValueAttribute("Remove Ambiguity Shape"), Description("")]
        RemoveAmbiguityShape,

        /// <summary>
        /// A restrict faults shape.
        /// </summary>
        [StringValue("RestrictFaultsShape"), DisplayValueAttribute("Restrict Faults Shape"), Description("")]
        RestrictFaultsShape,

        /// <summary>
        /// A return shape.
        /// </summary>
        [StringValue("ReturnShape"), DisplayValueAttribute("Return Shape"), Description("")]
        ReturnShape,

        /// <summary>
        /// A runtime data requested shape.
        /// </summary>
        [StringValue("RuntimeDataRequestShape"), DisplayValueAttribute("Runtime DataRequest Shape"), Description("")]
        RuntimeDataRequestShape,

        /// <summary>
        /// A script decision shape.
        /// </summary>
        [StringValue("ScriptDecisionShape"), DisplayValueAttribute("Script Decision Shape"), Description("")]
        ScriptDecisionShape,

        /// <summary>
        /// A set ambiguity shape.
        /// </summary>
        [StringValue("SetAmbiguityShape"), DisplayValueAttribute("Set Ambiguity Shape"), Description("")]
        SetAmbiguityShape,

        /// <summary>
        /// A set variables shape.
        /// </summary>
        [StringValue("SetVariablesShape"), DisplayValueAttribute("Set Variables Shape"), Description("")]
        SetVariablesShape,

        /// <summary>
        /// The start shape.
        /// </summary>
        [StringValue("StartShape"), DisplayValueAttribute("Start Shape"), Description("")]
        StartShape,

        /// <summary>
        /// A subfunction shape.
        /// </summary>
        [StringValue("SubFunctionShape"), DisplayValueAttribute("Sub-Function Shape"), Description("")]
        SubFunctionShape,

        /// <summary>
        /// A test instruction shape.
        /// </summary>
        [StringValue("TestInstruction"), DisplayValueAttribute("Test Instruction"), Description("")]
        TestInstruction,

        /// <summary>
        /// An uncertainty shape.
        /// </summary>
        [StringValue("UncertaintyShape"), DisplayValueAttribute("Uncertainty Shape"), Description("")]
        UncertaintyShape,

        /// <summary>
        /// A user decision shape.
        /// </summary>
        [StringValue("UserDecisionShape"), DisplayValueAttribute("User Decision Shape"), Description("")]
        UserDecisionShape,

        /// <summary>
        /// A wait for shape.
        /// </summary>
        [StringValue("WaitForShape"), DisplayValueAttribute("Wait For Shape"), Description("")]
        WaitFor,

        /// <summary>
        /// A wait shape.
        /// </summary>
        [StringValue("WaitShape"), DisplayValueAttribute("Wait Shape"), Description("")]
        Wait,

        /// <summary>
        /// A word N shape.
        /// </summary>
        [StringValue("WordNShape"), DisplayValueAttribute("Word N Shape"), Description("")]
        WordN,

        /// <summary>
        /// Subscriptions 
        /// </summary>
        [StringValue("Subscriptions"), DisplayValueAttribute("Subscriptions"), Description("")]
        Subscriptions,

        /// <summary>
        /// input variables
        /// </summary>
        [StringValue("InputVariables"), DisplayValueAttribute("Input Variables"), Description("")]
        InputVariables,

        /// <summary>
        /// error sequence
        /// </summary>
        [StringValue("ErrorSequenceStart"), DisplayValueAttribute("Error Sequence Start"), Description("")]
        ErrorSequenceStart,
    }
}
