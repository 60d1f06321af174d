using Avalonia.Controls.Shapes;
using EVRALIX.AvaloniaControls;
using EVRALIX.Collections;
using EVRALIX.Collections.SelectedObjects;
using EVRALIX.Common;
using EVRALIX.Common.Views;
using EVRALIX.Entities;
using EVRALIX.Entities.MultiObject;
using EVRALIX.MessageBoxControl;
using EVRALIX.ProjectExplorer;
using EVRALIX.ViewEntitiesModel;
using Avalonia.Controls;

namespace EVRALIX.Controls.DiagnosticFlow
{
    /// <summary>
    /// Raised with the sender and a NodeSelectedArgs describing the selected node.
    /// </summary>
    public delegate void NodeSelectedHandler(object sender, NodeSelectedArgs e);
}
