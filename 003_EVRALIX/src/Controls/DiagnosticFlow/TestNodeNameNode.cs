/*
 * Fills a test node's header row with the current step's name, centred on one line and drawn in
 * white on a solid fill coloured by the sequence state. Its height is the fixed base Height, not a
 * height measured from the text.
 */
using SkiaSharp;
using EVRALIX.Project.Diagnostics;
using EVRALIX.Project.Tests;
using EVRALIX.Project.Types;
using EVRALIX.Utility;

namespace EVRALIX.Controls.DiagnosticFlow
{
    public class TestNodeNameNode : NodeLayoutItem
    {
        public TestNodeNameNode(int index) : base(index)
        {
        }

        public override string Name
        {
            get
            {
                return "Test Node Name";
            }
        }

        public override TextJustification TextJustification
        {
            get
            {
                return TextJustification.Center;
            }
        }

        /// <summary>
        /// Text stays on one line, which fits with CalculatedHeight ignoring the length of the
        /// text.
        /// </summary>
        public override bool WrapText
        {
            get
            {
                return false;
            }
        }

        public override string GetText(NodeLayout node, NodeLayoutPaintSettings settings)
        {
            // CurrentStep.Execution is read without a null check, so a step with no execution must
            // not reach this method. Any non-test execution yields null.
            if (node.CurrentStep == null || node.CurrentStep.Execution.ExecutionType != ExecutionType.Test)
            {
                return null;
            }
            // Returns the step's own name, not the test name that TestNameNode shows.
            return node.CurrentStep.Name;
        }

        /// <summary>
        /// Fill and border use the same dark colour, so the border blends into the fill. Only the
        /// default state drops to a border width of 1.
        /// </summary>
        public override void GetColors(DiagSeqState sequenceState, out SKColor fillColor, out SKColor borderColor, out SKColor textColor, out float borderWidth)
        {
            switch (sequenceState)
            {
                case DiagSeqState.TestPass:
                    fillColor = DarkGreen;
                    borderColor = DarkGreen;
                    textColor = SKColors.White;
                    borderWidth = 2f;
                    break;
                case DiagSeqState.TestFail:
                    fillColor = DarkRed;
                    borderColor = DarkRed;
                    textColor = SKColors.White;
                    borderWidth = 2f;
                    break;
                case DiagSeqState.TestInProgress:
                    fillColor = DarkBlue;
                    borderColor = DarkBlue;
                    textColor = SKColors.White;
                    borderWidth = 2f;
                    break;
                default:
                    fillColor = DarkGrey;
                    borderColor = DarkGrey;
                    textColor = SKColors.White;
                    borderWidth = 1f;
                    break;
            }
        }

        public override int CalculatedHeight(NodeLayout node, NodeLayoutPaintSettings settings)
        {
            return Height;
        }
    }
}
