using EVRALIX.AvaloniaControls;
using EVRALIX.Collections;
using EVRALIX.Common;
using EVRALIX.Entities;
using EVRALIX.Entities.HierData;
using EVRALIX.Entities.StrategyDiagram;
using EVRALIX.Entities.Utility;
using EVRALIX.LogEvents;
using EVRALIX.MessageBoxControl;
using EVRALIX.ViewEntitiesModel;
using Avalonia.Controls;
using System.Runtime;
using EVRALIX.Common.Authoring;

namespace EVRALIX.Controls.DiagnosticFlow
{
    /// <summary>
    /// No values are given, so members number 0 to 3 by declaration order. Reordering them changes
    /// their numbers.
    /// </summary>
    public enum FaultGroupDescriptionType
    {
        ComponentList,
        CommonDeliminatedComponentList,
        FailureOutcomes,
        MaintenanceProcedureDescription
    }
}
