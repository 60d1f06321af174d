/*
 * Shows the description of the test run by a node's step as fully justified text in font size 10,
 * using the same state colours as the other test lines. CalculatedHeight measures the wrapped
 * description at the node width less 6. Paint adds 6 more scaled units for this type, or skips it
 * when the description is blank or the step runs no test.
 */
namespace EVRALIX.Controls.DiagnosticFlow;

using EVRALIX.Project.Diagnostics;
using EVRALIX.Utility;
using SkiaSharp;

public class TestDescriptonNode : NodeLayoutItem
{
    public TestDescriptonNode(int index)
        : base(index)
    {
        // Nothing to do, just a constructor
    }

    public override float FontSize
    {
        get { return 10; }
    }

    public override TextJustification TextJustification
    {
        get { return TextJustification.Full; }
    }

    public override string Name
    {
        get { return "Test Description"; }
    }

    public override bool IsVariableHeight
    {
        get { return true; }
    }

    /// <summary>
    /// Returns null unless the step's execution is a test with a Test set; the cast relies on
    /// ExecutionType.Test meaning a TestExecution.
    /// </summary>
    public override string GetText(NodeLayout node, NodeLayoutPaintSettings settings)
    {
        if (node is null || node.CurrentStep is null || node.CurrentStep.Execution is null ||
            node.CurrentStep.Execution.ExecutionType != ExecutionType.Test)
        {
            return null;
        }

        var test = ((TestExecution)node.CurrentStep.Execution).Test;
        if (test is null)
        {
            return null;
        }
        return test.Description;
    }

    /// <summary>
    /// Same state-to-colour mapping as TestAttributeNode.
    /// </summary>
    public override void GetColors(DiagSeqState sequenceState, out SKColor fillColor, out SKColor borderColor, out SKColor textColor, out float borderWidth)
    {
        switch (sequenceState)
        {
            case DiagSeqState.TestPass:
                fillColor = LightGreen;
                borderColor = DarkGreen;
                borderWidth = 2;
                textColor = DarkBlue;
                break;
            case DiagSeqState.TestFail:
                fillColor = LightRed;
                borderColor = DarkRed;
                borderWidth = 2;
                textColor = DarkBlue;
                break;
            case DiagSeqState.TestInProgress:
                fillColor = LightBlue;
                borderColor = DarkBlue;
                borderWidth = 2;
                textColor = DarkBlue;
                break;
            default:
                fillColor = MidGrey;
                borderColor = DarkGrey;
                borderWidth = 1;
                textColor = SKColors.Black;
                break;
        }
    }

    public override int CalculatedHeight(NodeLayout node, NodeLayoutPaintSettings settings)
    {
        var text = GetText(node, settings);

        if (string.IsNullOrWhiteSpace(text))
        {
            return 0;
        }

        using var font = new SKFont(SKTypeface.FromFamilyName("Segoe UI"), this.FontSize, 1, 0);
        var textWidth = settings.NodeWidth - 6;
        // Rounds the measured height up and adds 1. For example, 27.2 becomes 29, which Paint
        // grows to 35 at yratio 1.
        return (int)Math.Ceiling(StringUtil.MeasureWrappedTextHeight(text, font, textWidth)) + 1;
    }
}
