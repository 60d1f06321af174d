/*
 * Builds the size line of a fault-group box, which counts the maintenance procedure's actions and
 * can put the maintenance type of the first action in front of the count. Its colours follow the
 * same selected, end-selected and default scheme as the description line. Text is null when the
 * step or design is missing or the procedure is not found.
 */
using EVRALIX.Project.Diagnostics;
using SkiaSharp;
using System.Text;

namespace EVRALIX.Controls.DiagnosticFlow
{
   
	public class FaultGroupSizeNode : NodeLayoutItem
    {
        public FaultGroupSizeNode(int index) : base(index)
        {

        }
        public override string Name => "Fault Group Size";

        public override bool WrapText => false;

        public override string GetText(NodeLayout node, NodeLayoutPaintSettings settings)
        {

			if (node == null || node.CurrentStep == null || settings.Design == null)
			{
				return null;
			}
			var mp = settings.Design.FindMaintenanceProcedureByID(node.CurrentStep.Execution.ID);
            if (mp == null)
            {
                return null;
            }

            // With no actions, the label falls back to Replace, so with the flag on the text is
            // "Replace 0 Items".
            string label = mp.Actions.Count > 0 ? mp.Actions[0].MainteanceType.ToString() : "Replace";
            
            var str = new StringBuilder(50);

            // With the flag off only the count is shown, as "3 Items"; with it on, the first
            // action's type and a space come first.
            if (settings.FaultGroupSettings.DisplayMaintenanceTypeWithSize)
            {
                str.Append(label);
                str.Append(' ');
            }

            // The count is the number of actions, and the word Items is used even when there is
            // only one.
            str.Append(mp.Actions.Count);
            str.Append(" Items");
            return str.ToString();
        }

        public override void GetColors(DiagSeqState sequenceState, out SKColor fillColor, out SKColor borderColor, out SKColor textColor, out float borderWidth)
        {
            textColor = SKColors.Black;

            if (sequenceState == DiagSeqState.FaultGroupSelected)
            {
                fillColor = LightRed;
                borderColor = DarkRed; 
                borderWidth = 2;
            }
            else if (sequenceState == DiagSeqState.EndSelected)
            {
                fillColor = LightGreen;
                borderColor = DarkGreen;
                textColor = DarkBlue;
                borderWidth = 2;
            }
            else
            {
                fillColor = LightGrey;
                borderColor = DarkGrey;
                borderWidth = 1;
            }
        }
    }
}
