/*
 * Shows one named attribute of the test run by a node's step as a left-aligned, wrapped line in
 * font size 10. GetText builds "name: value" from the test's attributes, and CalculatedHeight
 * measures that text at the node width to size the line. GetColors colours the line by whether the
 * test passed, failed or is in progress. When the step runs no test or the attribute is missing,
 * the text is null and the line takes no height.
 */
using EVRALIX.Project.Diagnostics;
using EVRALIX.Project.Tests;
using EVRALIX.Utility;

namespace EVRALIX.Controls.DiagnosticFlow;

using SkiaSharp;

public class TestAttributeNode : NodeLayoutItem
{
    public TestAttributeNode(int index, string attributeName)
        : base(index)
    {
        this.AttributeName = attributeName;
    }

    public override string Name
    {
        get { return "Attribute: " + this.AttributeName; }
    }

    public override float FontSize
    {
        get { return 10; }
    }

    public override bool IsVariableHeight
    {
        get { return true; }
    }

    public override int Height
    {
        get { return 12; }
    }

    public override TextJustification TextJustification
    {
        get { return TextJustification.Left; }
    }

    public string AttributeName { get; set; }

    public override string GetText(NodeLayout node, NodeLayoutPaintSettings settings)
    {
        if (node is null || node.CurrentStep is null ||
            node.CurrentStep.Execution is null ||
            node.CurrentStep.Execution.ExecutionType != ExecutionType.Test)
        {
            return null;
        }

        Test test = ((TestExecution)node.CurrentStep.Execution).Test;
        if (test is null)
        {
            return null;
        }
        var attr = test.Attributes.FindAttibuteByName(this.AttributeName);
        if (attr is null)
        {
            return null;
        }

        // A missing value still prints the name followed by an empty value, so the line keeps its
        // height.
        return string.Format("{0}: {1}", this.AttributeName, attr.Value?.AttrValue ?? "");
    }

    /// <summary>
    /// Any state other than pass, fail or in progress falls back to grey with a thinner 1-unit
    /// border.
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

        // Leaves 3 units of padding on each side, matching the padding Paint applies at xratio 1.
        float nodeWidth = settings.NodeWidth - 6;

        using var font = new SKFont(SKTypeface.FromFamilyName("Segoe UI"), this.FontSize, 1, 0);
        // Two units are added to the wrapped height, and Height 12 is the minimum. For example, a
        // measured 8 becomes 12, while 25.3 becomes 28.
        float fontHeight = EVRALIX.Utility.StringUtil.MeasureWrappedTextHeight(text, font, nodeWidth) + 2;

        if(fontHeight <= this.Height)
        {
              return this.Height;
        }

        return (int)Math.Ceiling(fontHeight);
    }
}
