/*
 * Supplies the text, colours and height for one fault-group line that shows a single named
 * attribute of the maintenance procedure behind the current diagnostic step. GetText finds the
 * procedure by the step's execution ID and formats the attribute as its name and value.
 * CalculatedHeight measures that same text, so a step that is not a maintenance procedure, or that
 * lacks the attribute, gets null text and a zero-height line.
 */
using System;
using EVRALIX.Project.Diagnostics;
using EVRALIX.Utility;
using SkiaSharp;

namespace EVRALIX.Controls.DiagnosticFlow
{
    public class FaultGroupAttributeNode : NodeLayoutItem
    {
        public FaultGroupAttributeNode(int index, string attributeName) : base(index)
        {
            AttributeName = attributeName;
        }

        public override string Name => "Attribute: " + AttributeName;

        public override bool IsVariableHeight => true;
        public override float FontSize => 10F;
        public override TextJustification TextJustification => TextJustification.Left;
        public override int Height => 12;

        public string AttributeName { get; set; }

        public override string GetText(NodeLayout node, NodeLayoutPaintSettings settings)
        {
            // Every link in the chain is checked, so a missing step, execution, settings or design
            // returns null instead of throwing.
            if (node == null || node.CurrentStep == null || node.CurrentStep.Execution == null ||
                node.CurrentStep.Execution.ExecutionType != ExecutionType.MaintenanceProcedure || settings == null ||
                settings.Design == null)
            {
                return null;
            }

            var mp = settings.Design.FindMaintenanceProcedureByID(node.CurrentStep.Execution.ID);
            var attr = mp?.Attributes.FindAttibuteByName(AttributeName);
            // Returns null when either the procedure or the attribute is not found; an attribute
            // named Weight with value 4 gives "Weight: 4".
            return attr == null ? null : $"{AttributeName}: {attr.Value}";
        }

        public override void GetColors(DiagSeqState sequenceState, out SKColor fillColor, out SKColor borderColor,
            out SKColor textColor, out float borderWidth)
        {
            textColor = SKColors.Black;

            // Only FaultGroupSelected is highlighted; every other state, including EndSelected,
            // gets the grey style.
            if (sequenceState == DiagSeqState.FaultGroupSelected)
            {
                fillColor = LightRed;
                borderColor = DarkRed;
                borderWidth = 2;
            }
            else
            {
                fillColor = LightGrey;
                borderColor = DarkGrey;
                borderWidth = 1;
            }
        }

        public override int CalculatedHeight(NodeLayout node, NodeLayoutPaintSettings settings)
        {

            var text = GetText(node, settings);
            if (string.IsNullOrWhiteSpace(text))
                return 0;

            // Subtracts 6 from the node width as horizontal padding before the text is wrapped.
            var width = settings.NodeWidth - 6;
            using var font = new SKFont(SKTypeface.FromFamilyName("Segoe UI"), FontSize);

            // Adds 2 to the measured height, and the result is never below the fixed Height of 12:
            // a measured 8.5 gives 12, while 25.3 becomes 27.3 and rounds up to 28.
            var textHeight = StringUtil.MeasureWrappedTextHeight(text, font, width) + 2;
            
            if (textHeight <= Height)
                return Height;

            return (int)Math.Ceiling(textHeight);
        }
    }
}
