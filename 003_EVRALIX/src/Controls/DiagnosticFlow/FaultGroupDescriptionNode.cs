/*
 * Builds the description line of a fault-group box from the maintenance procedure behind the
 * current step, in one of four styles chosen by the fault-group paint settings: one line per
 * component, a comma-separated component list, the outcome text of the preceding test, or the
 * procedure's own description. GetComponentDesignator turns each repair item into text by
 * expanding brace references in RepairItemDisplayFormat, using two static builders that every
 * instance shares. GetText also records whether icons are drawn per paragraph, and
 * CalculatedHeight calls GetText, so that flag reflects the most recent text request.
 */
using System.Linq;
using System.Text;
using EVRALIX.Project;
using EVRALIX.Project.Design;
using EVRALIX.Project.Diagnostics;
using EVRALIX.Project.Tests.Results;
using EVRALIX.Project.Types;
using EVRALIX.Utility;
using SkiaSharp;

namespace EVRALIX.Controls.DiagnosticFlow
{
    public class FaultGroupDescriptionNode : NodeLayoutItem
    {
        /// <summary>
        /// Shared by all instances and cleared at the start of each GetComponentDesignator call;
        /// callers receive a new string from ToString, never the builder itself.
        /// </summary>
        private static readonly StringBuilder ComponentDesignator = new StringBuilder(250);
        /// <summary>
        /// Collects the name between a pair of braces while a reference is being read.
        /// </summary>
        private static readonly StringBuilder ReferenceBuilder = new StringBuilder(100);

        public FaultGroupDescriptionNode(int index) : base(index)
        {
        }

        public override string Name => "Fault Group Description";


        public override TextJustification TextJustification => TextJustification.Left;

        public override bool IsVariableHeight => true;

        /// <summary>
        /// Set as a side effect of GetText, so it describes whichever description style was
        /// rendered last.
        /// </summary>
        public override bool ParagraphIcons => _paragraphIcons;

        private bool _paragraphIcons = true;


        /// <summary>
        /// Only the two component-list styles show the component icon; null settings means no icon.
        /// </summary>
        public override bool HasIcon(NodeLayoutPaintSettings settings)
        {
            if (settings == null)
                return false;

            return settings.FaultGroupSettings.FaultGroupDescriptionType == FaultGroupDescriptionType.ComponentList
                   || settings.FaultGroupSettings.FaultGroupDescriptionType ==
                   FaultGroupDescriptionType.CommonDeliminatedComponentList;
        }

        public override SKImage LineIcon(NodeLayout node, float xratio, float yratio)
        {
            // The icon is a 16 by 16 SVG scaled by the given ratios, so ratios of 1.5 give a 24 by
            // 24 image.
            return SvgImages.LoadSvgAsSkImage((System.Uri)SvgImages.Component,
                System.Convert.ToInt32(16 * xratio),
                System.Convert.ToInt32(16 * yratio));
        }

        public override System.Uri LineIconUri(NodeLayout node)
        {
            return (System.Uri)SvgImages.Component;
        }

        public override string GetText(NodeLayout node, NodeLayoutPaintSettings settings)
        {
            if (node == null || node.CurrentStep == null || node.CurrentStep.Execution == null ||
                node.CurrentStep.Execution.ExecutionType != ExecutionType.MaintenanceProcedure || settings == null ||
                settings.Design == null)
            {
                return null;
            }

            var design = settings.Design;
            var step = node.CurrentStep.GetDiagnosticStep();
            var exec = (MaintenanceProcedureExecution)step.Execution;
            var mp = design.FindMaintenanceProcedureByID(exec.ID);
            var settingsFG = settings.FaultGroupSettings;


            switch (settingsFG.FaultGroupDescriptionType)
            {
                case FaultGroupDescriptionType.ComponentList:
                {
                    // One item per line, separated by CRLF, with an icon drawn beside each line.
                    _paragraphIcons = true;
                    var str = new StringBuilder();
                    // Repair items come from the design's procedure when it is found, and from the
                    // execution itself otherwise.
                    var designators = mp != null ? mp.GetRepairItems(design) : exec.GetRepairItems(design);
                    foreach (var item in designators)
                    {
                        // Null items are skipped without leaving an empty line or a separator.
                        if (item == null)
                            continue;
                        if (str.Length > 0)
                            str.Append("\r\n");
                        str.Append(GetComponentDesignator(item, settingsFG));
                    }
                    return str.ToString();
                }
                case FaultGroupDescriptionType.CommonDeliminatedComponentList:
                {
                    // The same items go on one line, joined by a comma and a space, so there are
                    // no per-line icons.
                    _paragraphIcons = false;
                    var str = new StringBuilder();
                    var designators = mp != null ? mp.GetRepairItems(design) : exec.GetRepairItems(design);
                    foreach (var item in designators)
                    {
                        if (item == null)
                            continue;
                        if (str.Length > 0)
                            str.Append(", ");
                        str.Append(GetComponentDesignator(item, settingsFG));
                    }
                    return str.ToString();
                }
                case FaultGroupDescriptionType.FailureOutcomes:
                {
                    _paragraphIcons = false;
                    var priorNode = node.PriorStep;
                    if (priorNode != null)
                    {
                        // Which outcome is shown depends on whether this node is the prior node's
                        // pass branch; any other link counts as a fail.
                        var result = ReferenceEquals(priorNode.NextPassStep, node)
                            ? Result.Pass
                            : Result.Fail;
                        // Outcome text is only available when the previous step runs a test that
                        // has a procedure.
                        var priorStep = priorNode.CurrentStep?.GetDiagnosticStep();
                        if (priorStep?.Execution != null && priorStep.Execution.ExecutionType == ExecutionType.Test)
                        {
                            var proc = ((TestExecution)priorStep.Execution).Test?.Procedure;
                            if (proc != null)
                            {
                                if (result == Result.Pass)
                                {
                                    var outcome = proc.Outcomes.GetPassOutcome();
                                    if (outcome != null)
                                        return outcome.Description;
                                }
                                else
                                {
                                    // Fail outcomes are looked up by the outcome ID stored on this
                                    // step, because a test can have several fail outcomes.
                                    var outcome = proc.Outcomes.GetFailOutcome(step.PriorStepOutcomeID);
                                    if (outcome != null)
                                        return outcome.Description;
                                }
                            }
                        }
                    }
                    // Leaving this case returns null, which gives the line zero height.
                    break;
                }
                case FaultGroupDescriptionType.MaintenanceProcedureDescription:
                {
                    _paragraphIcons = false;
                    // A placeholder replaces the description when the procedure is not in the
                    // design.
                    return mp != null ? mp.Description : "<Unknown Fault Group>";
                }
            }


            return null;
        }

        public override void GetColors(DiagSeqState sequenceState, out SKColor fillColor, out SKColor borderColor,
            out SKColor textColor, out float borderWidth)
        {
            textColor = SKColors.Black;

            // Red when the fault group is selected, green with dark blue text when the end is
            // selected, and grey otherwise.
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

        /// <summary>
        /// Expands RepairItemDisplayFormat for one item: characters outside braces are copied, and
        /// each {name} is replaced by item data. With the default "{Context:}{ItemName}", an item
        /// whose context is U3 and whose name is R12 gives "U3:R12". When the context is empty, the
        /// prefix and its colon are dropped and the result is just "R12".
        /// </summary>
        public static string GetComponentDesignator(Item item, FaultGroupNodePaintSettings faultGroupSettings)
        {
            ComponentDesignator.Clear();
            ReferenceBuilder.Clear();
            var inRef = false;

            var fmt = faultGroupSettings.RepairItemDisplayFormat;
            for (var j = 0; j < fmt.Length; j++)
            {
            
                var c = fmt[j];

                // Start reference
                if (c == '{')
                {
                    // A second opening brace restarts the reference and discards what had been
                    // collected.
                    ReferenceBuilder.Clear();
                    inRef = true;
                }
                else if (c == '}')
                {
                   
                    // A closing brace with no open reference is dropped instead of copied.
                    if (inRef)
                    {
                        var refName = ReferenceBuilder.ToString();

                        // Any name starting with Context writes the item's context followed by the
                        // rest of the name as a suffix; nothing is written when the context is
                        // blank.
                        if (refName.StartsWith("Context"))
                        {
                            var context = item.GetContext();
                            if (!string.IsNullOrWhiteSpace(context))
                            {
                                string suffix;
                                if (refName.Length > 7)
                                    suffix = refName.Substring(7);
                                else
                                    suffix = string.Empty;

                                ComponentDesignator.Append(context + suffix);
                            }
                        }
                        else if (refName.Equals("ItemName"))
                        {
                            ComponentDesignator.Append(item.Name);
                        }
                        else if (refName.Equals("ItemDescription"))
                        {
                            ComponentDesignator.Append(item.Description);
                        }
                        else if (refName.Contains("Reliability"))
                        {
                            // Any reference containing Reliability, such as {ItemReliability},
                            // writes the item's failure rate.
                            ComponentDesignator.Append(item.FailureRate);
                        }
                        else
                        {
                            // Case insensitive
                            var lower = refName.ToLower();

                            // Assume it is meant to be an attribute
                            
                            foreach (var attr in item.Attributes)
                            {
                                // Otherwise the name is matched case-insensitively against
                                // attribute template names, and the value of the first match is
                                // written; when nothing matches, nothing is written.
                                if (attr.Template != null && attr.Template.Name.ToLower().Equals(lower))
                                {
                                    ComponentDesignator.Append(attr.Value?.ToString());
                                    break;
                                }
                            }
                        }
                    }

                    // End reference
                    ReferenceBuilder.Clear();
                    inRef = false;
                }
                else if (inRef)
                {
                    // Characters inside braces build the reference name instead of going to the
                    // output.
                    ReferenceBuilder.Append(c);
                }
                else
                {
                    ComponentDesignator.Append(c);
                }
            }

            // The text of an unclosed reference at the end of the format is never written.
            return ComponentDesignator.ToString();
        }

        /// <summary>
        /// Adds up the height the text needs, then adds 1 and rounds up; empty text gives 0.
        /// </summary>
        public override int CalculatedHeight(NodeLayout node, NodeLayoutPaintSettings settings)
        {
            var text = GetText(node, settings);

            if (string.IsNullOrWhiteSpace(text))
                return 0;

            // Will be at least one line, size will check for non-breaking line overflow
            float textHeight = 0;
            using var font = new SKFont(SKTypeface.FromFamilyName("Segoe UI"), FontSize);
            if (HasIcon(settings))
            {
                if (settings.FaultGroupSettings.FaultGroupDescriptionType ==
                    FaultGroupDescriptionType.CommonDeliminatedComponentList)
                {
                    // The comma list takes one icon row, so its height is the larger of the font's
                    // cap height and the 18-pixel icon.
                    textHeight = font.Metrics.CapHeight > 18 ? font.Metrics.CapHeight : 18;
                }
                else
                {
                    const string crlf = "\r\n";
                    const string lf = "\n";

                    // Splits on CRLF or LF so that each repair item is measured separately.
                    var rows = text.Split(new[] { crlf, lf }, System.StringSplitOptions.None);


                    foreach (var row in rows)
                    {
                        // The width loses 6 for padding and a further 18 for the icon column.
                        var width = settings.NodeWidth - 6;
                        if (HasIcon(settings))
                            width -= 18;
                        var rowHeight = StringUtil.MeasureWrappedTextHeight(row, font, width);
                        // Each row is at least as tall as the icon: three rows measuring 14 each
                        // add up to 54, and the method returns 55.
                        if (rowHeight < 18)
                            rowHeight = 18;
                        textHeight += rowHeight;
                    }

                    // The total never falls below one line spacing of the font.
                    var spacingHeight = font.Spacing;
                    if (textHeight < spacingHeight)
                        textHeight = spacingHeight;
                }
            }
            else
            {
                var width = settings.NodeWidth - 6;
                // Without an icon, the whole text wraps at the full width minus padding, and again
                // is no less than one line spacing.
                textHeight = StringUtil.MeasureWrappedTextHeight(text, font, width);

                if (textHeight < font.Spacing)
                    textHeight = font.Spacing;
            }

            return (int)System.Math.Ceiling(textHeight) + 1;
        }
    }
}
