/*
 * Event data carrying the node layout that was selected.
 */
namespace EVRALIX.Controls.DiagnosticFlow;
using System;

public class NodeSelectedArgs : EventArgs
{
    public NodeSelectedArgs(NodeLayout selectedNode)
    {
        SelectedNode = selectedNode;
    }

    public NodeLayout SelectedNode { get; }
}
