/*
 * Produces the header line of a fault-group box: the maintenance procedure's name, drawn unwrapped
 * at a fixed height in white on a solid colour that marks the selection state. When the procedure
 * is not found in the design, the step's own name is shown instead.
 */
using EVRALIX.Project.Diagnostics;
using EVRALIX.Project.Maintenance;
using EVRALIX.Project.Tests.Results;
using SkiaSharp;

namespace EVRALIX.Controls.DiagnosticFlow
{
    public class FaultGroupNameNode : NodeLayoutItem
    {

        public FaultGroupNameNode(int index) : base(index)
        {
        }

        public override string Name => "Fault Group Name";

        public override bool WrapText => false;

        public override string GetText(NodeLayout node, NodeLayoutPaintSettings settings)
        {
            // Steps that are not maintenance procedures, or missing settings or design, give null
            // text.
            if (node.CurrentStep == null || node.CurrentStep.Execution.ExecutionType != ExecutionType.MaintenanceProcedure || settings == null || settings.Design == null)
            {
               return null;
            }

            var mp = settings.Design.FindMaintenanceProcedureByID(node.CurrentStep.Execution.ID);
            return mp != null ? mp.Name : node.CurrentStep.Name;
        }

        public override void GetColors(DiagSeqState sequenceState, out SKColor fillColor, out SKColor borderColor, out SKColor textColor, out float borderWidth)
        {
            // Fill and border share one dark colour: red for a selected fault group, green for a
            // selected end, and grey otherwise.
            textColor = SKColors.White;

            if (sequenceState == DiagSeqState.FaultGroupSelected)
            {
                fillColor = DarkRed;
                borderColor = DarkRed; 
                borderWidth = 2;
            }
            else if (sequenceState == DiagSeqState.EndSelected)
            {
                fillColor = DarkGreen;
                borderColor = DarkGreen; 
                borderWidth = 2;
            }
            else
            {
                fillColor = DarkGrey;
                borderColor = DarkGrey; 
                borderWidth = 1;
            }
        }

        /// <summary>
        /// The text is never measured; the line always takes the base Height, because the name does
        /// not wrap.
        /// </summary>
        public override int CalculatedHeight(NodeLayout node, NodeLayoutPaintSettings settings)
        {
            return Height;
        }
    }
}
