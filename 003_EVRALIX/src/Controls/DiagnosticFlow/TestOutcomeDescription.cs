/*
 * Fills a node row with the description of the failing outcome that the node's FailOutcome
 * selects. GetText filters the procedure's outcomes down to the non-pass ones and reads
 * FailOutcome as a 1-based position among them. It returns null whenever any check fails.
 * CalculatedHeight reuses that text and estimates a wrapped height from its single-line width.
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
    public class TestOutcomeDescription : NodeLayoutItem
    {
        public TestOutcomeDescription(int index) : base(index)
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
                return "Test Outcome Description";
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

            // The cast relies on the ExecutionType check above meaning that the execution is a
            // TestExecution.
            Test test = ((TestExecution)node.CurrentStep.Execution).Test;

            // This first bound counts all outcomes: with 4 outcomes, FailOutcome must be 3 or less
            // to get past it.
            if (test == null || test.Procedure == null || test.Procedure.Outcomes.Count - 1 < node.FailOutcome)
            {
                return null;
            }

            List<TestOutcome> outcomes = new List<TestOutcome>();

            // Non-pass outcomes are kept in their original order, so position 1 is the first
            // failing outcome.
            foreach (TestOutcome outcome in test.Procedure.Outcomes)
            {
                if (!outcome.IsPass)
                {
                    outcomes.Add(outcome);
                }
            }

            // The second bound counts only failing outcomes. Of 4 outcomes with 1 pass, 3 remain,
            // and FailOutcome 2 picks the second failing outcome, at index 1.
            if (outcomes.Count < node.FailOutcome || node.FailOutcome < 1)
            {
                return null;
            }

            // A FailOutcome below 1 gives null above, so the index here is never negative.
            return outcomes[node.FailOutcome - 1].Description;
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
                    // Unlike TestNameNode, the default state uses a MidGrey fill.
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
            // No text gives a height of 0.
            if (string.IsNullOrWhiteSpace(txt))
            {
                return 0;
            }

            using var font = new SKFont(SKTypeface.FromFamilyName("Segoe UI"), FontSize, scaleX: 1, skewX: 0);

            // Measures the text as one unwrapped line, then compares that width with the node
            // width less 18.
            float textWidth = font.MeasureText(txt);
            float availableWidth = settings.NodeWidth - 18;

            if (textWidth <= availableWidth)
            {
                // Text that fits on one line keeps the base Height.
                return Height;
            }
            else
            {
                // Calculate how many lines the text would need.
                int linesNeeded = (int)Math.Ceiling(textWidth / availableWidth);
                // The line count comes from the total width divided by the available width, not
                // from where words break. For example, textWidth 300 with NodeWidth 200 gives
                // 300/182, rounded up to 2 lines, and 2 times a Spacing of 12.1 is 24.2, rounded
                // up to 25.
                float estimatedHeight = (int)Math.Ceiling(linesNeeded * font.Spacing);
                return (int)Math.Ceiling(estimatedHeight);
            }
        }
    }
}
