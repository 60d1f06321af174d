/*
 * Fills one row of a diagnostic flow node with the name of the test run by the node's current
 * step, plus an icon picked from the test procedure's type. GetText reads the name from the step's
 * TestExecution, and CalculatedHeight measures that same text wrapped to the node width, so the
 * two change together. LineIcon and LineIconUri share one type-to-file table: the first returns a
 * rasterized image sized by the x and y ratios, and the second returns only the resource URI.
 * GetColors maps the sequence state to the row's colours and border width.
 */
using EVRALIX.Project.Diagnostics;
using EVRALIX.Project.Tests;
using EVRALIX.Project.Types;
using EVRALIX.Utility;
using SkiaSharp;
using System;

namespace EVRALIX.Controls.DiagnosticFlow
{
    public class TestNameNode : NodeLayoutItem
    {
        public TestNameNode(int index) : base(index)
        {

        }

        public override string Name
        {
            get
            {
                return "Test Name";
            }
        }
        public override int Height
        {
            get
            {
                return 20;
            }
        }

        public override float FontSize
        {
            get
            {
                return 11;
            }
        }

        public override TextJustification TextJustification
        {
            get
            {
                return TextJustification.Left;
            }
        }

        public override bool IsVariableHeight
        {
            get
            {
                return true;
            }
        }
        /// <summary>
        /// Claims an icon for every node whatever the settings. LineIcon and LineIconUri can still
        /// return null when the step has no test or procedure.
        /// </summary>
        public override bool HasIcon(NodeLayoutPaintSettings settings)
        {
            return true;
        }

        /// <summary>
        /// node.CurrentStep is read here without a null check, unlike in GetText, so callers must
        /// pass a node whose current step is set.
        /// </summary>
        public override SKImage LineIcon(NodeLayout node, float xratio, float yratio)
        {
            // The as cast gives null for any execution that is not a TestExecution, and the guard
            // below turns that into a null icon.
            TestExecution exec = node.CurrentStep.Execution as TestExecution;
            if (exec == null || exec.Test == null || exec.Test.Procedure == null)
            {
                return null;
            }

            TestType testType = exec.Test.Procedure.TestType;

            string icon;
            // Group and MultipleOutcome share GroupTest.svg, and any type not listed falls back to
            // Test16.svg. LineIconUri repeats this table, so a change here must be made there too,
            // or the image and the URI will disagree.
            switch (testType)
            {
                case TestType.Operational:
                    icon = "OpTest.svg";
                    break;
                case TestType.UserInitiated:
                    icon = "UserInitTest.svg";
                    break;
                case TestType.Probe:
                    icon = "ProbeTest.svg";
                    break;
                case TestType.Signature:
                    icon = "SigTest.svg";
                    break;
                case TestType.Inspection:
                    icon = "InspectTest.svg";
                    break;
                case TestType.Hierarchical:
                    icon = "HierTest.svg";
                    break;
                case TestType.Group:
                    icon = "GroupTest.svg";
                    break;
                case TestType.Effect:
                    icon = "efftest.svg";
                    break;
                case TestType.BIT:
                    icon = "BITTest.svg";
                    break;
                case TestType.TemplateBased:
                    icon = "mptest.svg";
                    break;
                case TestType.DiagnosticProc:
                    icon = "DiagProcTest.svg";
                    break;
                case TestType.MultipleOutcome:
                    icon = "GroupTest.svg";
                    break;
                default:
                    icon = "Test16.svg";
                    break;
            }

            // The icon is 16 units square, scaled on each axis and rounded to the nearest pixel.
            // For example, xratio 1.5 and yratio 1.25 give 24 by 20.
            var width = Convert.ToInt32(16 * xratio);
            var height = Convert.ToInt32(16 * yratio);



            // Builds an avares resource URI under SvgImages from the chosen file name and
            // rasterizes the SVG at the computed width and height.
            return SvgImages.LoadSvgAsSkImage(new Uri("avares://RalneVel/SvgImages/" + icon), width, height);
        }

        /// <summary>
        /// Returns the same resource URI that LineIcon rasterizes, without loading it. It also
        /// returns the same null when the step has no test or procedure.
        /// </summary>
        public override Uri LineIconUri(NodeLayout node)
        {
            TestExecution exec = node.CurrentStep.Execution as TestExecution;
            if (exec == null || exec.Test == null || exec.Test.Procedure == null)
            {
                return null;
            }

            TestType testType = exec.Test.Procedure.TestType;

            string icon;
            switch (testType)
            {
                case TestType.Operational:
                    icon = "OpTest.svg";
                    break;
                case TestType.UserInitiated:
                    icon = "UserInitTest.svg";
                    break;
                case TestType.Probe:
                    icon = "ProbeTest.svg";
                    break;
                case TestType.Signature:
                    icon = "SigTest.svg";
                    break;
                case TestType.Inspection:
                    icon = "InspectTest.svg";
                    break;
                case TestType.Hierarchical:
                    icon = "HierTest.svg";
                    break;
                case TestType.Group:
                    icon = "GroupTest.svg";
                    break;
                case TestType.Effect:
                    icon = "efftest.svg";
                    break;
                case TestType.BIT:
                    icon = "BITTest.svg";
                    break;
                case TestType.TemplateBased:
                    icon = "mptest.svg";
                    break;
                case TestType.DiagnosticProc:
                    icon = "DiagProcTest.svg";
                    break;
                case TestType.MultipleOutcome:
                    icon = "GroupTest.svg";
                    break;
                default:
                    icon = "Test16.svg";
                    break;
            }

            return new Uri("avares://RalneVel/SvgImages/" + icon);
        }

        public override string GetText(NodeLayout node, NodeLayoutPaintSettings settings)
        {
            // The null-conditional lets a node with no current step yield null instead of
            // throwing. Non-test executions also yield null.
            TestExecution exec = node.CurrentStep?.Execution as TestExecution;
            if (exec == null || exec.Test == null)
            {
                return null;
            }

            return exec.Test.Name;
        }

        /// <summary>
        /// Pass, fail and in-progress get light green, red or blue fills, with matching dark
        /// borders of width 2 and dark blue text. Any other state gets a light grey fill, a dark
        /// grey border of width 1 and black text.
        /// </summary>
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
                    fillColor = LightGrey;
                    borderColor = DarkGrey;
                    textColor = SKColors.Black;
                    borderWidth = 1;
                    break;
            }
        }

        public override int CalculatedHeight(NodeLayout node, NodeLayoutPaintSettings settings)
        {
            // Null or whitespace text collapses the row to height 0.
            string txt = GetText(node, settings);
            if (string.IsNullOrWhiteSpace(txt))
            {
                return 0;
            }

            // A new font is built for each measurement and disposed when the method returns.
            using var font = new SKFont(SKTypeface.FromFamilyName("Segoe UI"), FontSize, scaleX: 1, skewX: 0);

            // The wrapping width is the node width less 24 in total, so a NodeWidth of 200 leaves
            // 176 for the text.
            float availableWidth = settings.NodeWidth - 18 - 6;
            float naturalHeight = StringUtil.MeasureWrappedTextHeight(txt, font, availableWidth);

            // A floor of 18 stops a single short line from getting a smaller row. A measured 14.2
            // becomes 18, while 30.4 is rounded up to 31 below.
            if (naturalHeight < 18f)
            {
                naturalHeight = 18f;
            }

            return (int)Math.Ceiling(naturalHeight);
        }


    }
}
