/*
 * Four description styles with implicit values 0 to 3, so reordering them renumbers every member.
 */
using EVRALIX.Collections;
using Avalonia.Controls;
using System.Runtime;

namespace EVRALIX.Controls.DiagnosticFlow
{
    public enum FaultGroupDescriptionType
    {
        ComponentList,
        CommonDeliminatedComponentList,
        FailureOutcomes,
        MaintenanceProcedureDescription
    }
}
