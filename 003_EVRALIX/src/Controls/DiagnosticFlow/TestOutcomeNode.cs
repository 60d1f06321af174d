/*
 * Fills a node row with the name of the failing outcome that the node's FailOutcome points at,
 * counting from 1 among the procedure's non-pass outcomes. GetText returns null when the step is
 * not a test or when either bound is exceeded, and CalculatedHeight turns that null into a height
 * of 0. For longer names, CalculatedHeight estimates the number of wrapped lines from the
 * single-line width.
 */
using EVRALIX.Project.Diagnostics;
using EVRALIX.Project.Tests;
using EVRALIX.Project.Types;
using EVRALIX.Utility;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Linq;

namespace EVRALIX.Controls.DiagnosticFlow
{
    public class TestOutcomeNode : NodeLayoutItem
    {
        public TestOutcomeNode(int index) : base(index)
        {
        }

        public override float FontSize
        {
            get
            {
                return 9;
            }
        }

        public override TextJustification TextJustification
        {
            get
            {
                return TextJustification.Left;
            }
        }

        public override string Name
        {
            get
            {
                return "Test Outcomes";
            }
        }

        public override bool IsVariableHeight
        {
            get
            {
                return true;
            }
        }

        public override string GetText(NodeLayout node, NodeLayoutPaintSettings settings)
        {
            if (node == null || node.CurrentStep == null || node.CurrentStep.Execution == null || node.CurrentStep.Execution.ExecutionType != ExecutionType.Test)
            {
                return null;
            }

            // The cast depends on the ExecutionType test above.
            Test test = ((TestExecution)node.CurrentStep.Execution).Test;

            // This bound counts every outcome, pass ones included, so 3 outcomes allow a
            // FailOutcome of at most 2.
            if (test == null || test.Procedure == null || test.Procedure.Outcomes.Count - 1 < node.FailOutcome)
            {
                return null;
            }

            List<TestOutcome> outcomes = new List<TestOutcome>();

            // Pass outcomes are skipped, so the list holds only failing outcomes, in procedure
            // order.
            foreach (TestOutcome outcome in test.Procedure.Outcomes)
            {
                if (!outcome.IsPass)
                {
                    outcomes.Add(outcome);
                }
            }

            // The second bound counts only failing outcomes. With 5 outcomes of which 2 pass,
            // FailOutcome 3 is the highest value that reaches the return.
            if (node.FailOutcome < 1 || outcomes.Count < node.FailOutcome)
            {
                return null;
            }

            // Converts the count from 1 to a list index; a FailOutcome below 1 gives null above.
            return outcomes[node.FailOutcome - 1].Name;
        }

        public override void GetColors(DiagSeqState sequenceState, out SKColor fillColor, out SKColor borderColor, out SKColor textColor, out float borderWidth)
        {
            switch (sequenceState)
            {
                case DiagSeqState.TestPass:
                    fillColor = LightGreen;
                    borderColor = DarkGreen;
                    textColor = DarkBlue;
                    borderWidth = 2f;
                    break;
                case DiagSeqState.TestFail:
                    fillColor = LightRed;
                    borderColor = DarkRed;
                    textColor = DarkBlue;
                    borderWidth = 2f;
                    break;
                case DiagSeqState.TestInProgress:
                    fillColor = LightBlue;
                    borderColor = DarkBlue;
                    textColor = DarkBlue;
                    borderWidth = 2f;
                    break;
                default:
                    // States other than pass, fail and in progress get a MidGrey fill, a dark grey
                    // border of width 1 and black text.
                    fillColor = MidGrey;
                    borderColor = DarkGrey;
                    textColor = SKColors.Black;
                    borderWidth = 1;
                    break;
            }
        }

        public override int CalculatedHeight(NodeLayout node, NodeLayoutPaintSettings settings)
        {
            string txt = GetText(node, settings);
            if (string.IsNullOrWhiteSpace(txt))
            {
                return 0;
            }

            // The font is disposed when the method returns.
            using var font = new SKFont(SKTypeface.FromFamilyName("Segoe UI"), FontSize, scaleX: 1, skewX: 0);

            float textWidth = font.MeasureText(txt);
            // The width left for the text is the node width less 18.
            float availableWidth = settings.NodeWidth - 18;

            if (textWidth <= availableWidth)
            {
                // A name that fits on one line keeps the base Height.
                return Height;
            }
            else
            {
                // Calculate how many lines the text would need.
                int linesNeeded = (int)Math.Ceiling(textWidth / availableWidth);
                // Lines are estimated from width alone. A 500-wide name in a 118-wide space
                // (NodeWidth 136) gives 500/118, rounded up to 5 lines, and 5 times a Spacing of
                // 11 gives 55.
                float estimatedHeight = (int)Math.Ceiling(linesNeeded * font.Spacing);
                // estimatedHeight is already a whole number, so this Ceiling only converts it to
                // int.
                return (int)Math.Ceiling(estimatedHeight);
            }
        }
    }
}
