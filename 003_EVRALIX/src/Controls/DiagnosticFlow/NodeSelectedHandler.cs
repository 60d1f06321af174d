/*
 * Delegate type taking a sender and a NodeSelectedArgs payload, returning nothing.
 */
using Avalonia.Controls.Shapes;
using EVRALIX.Collections;
using EVRALIX.Collections.SelectedObjects;
using Avalonia.Controls;

namespace EVRALIX.Controls.DiagnosticFlow
{
    public delegate void NodeSelectedHandler(object sender, NodeSelectedArgs e);
}
