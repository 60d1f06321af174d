/*
 * Sizes and paints the description box of a diagnostic node whose step runs a fault group, and
 * renders repair items as text from a small brace-template format. GetNodeHeightFromSettings and
 * PaintDescription each rebuild the same description text, picking it by
 * FaultGroupDescriptionType, so the measured height and the painted content agree. Both call
 * GetComponentDesignator for each repair action's design item. That method fills two StringBuilder
 * fields held on the instance, so every call on one settings object shares those buffers.
 */
using EVRALIX.Project;
using EVRALIX.Project.Design;
using EVRALIX.Project.Diagnostics;
using EVRALIX.Project.Maintenance;
using EVRALIX.Project.Types;
using EVRALIX.Workbench.Defaults;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Text;

namespace DesignViewer.Diagnostics.Nodes
{
    public class FaultGroupNodePaintSettings
    {
        public bool PaintFaultGroupName { get; set; } = true;
        public bool PaintFaultGroupSize { get; set; } = true;
        public bool PaintMaintenanceTypeWithSize { get; set; } = true;
        public bool PaintFaultGroupDescription { get; set; } = true;
        public FaultGroupDescriptionType FaultGroupDescriptionType { get; set; } = FaultGroupDescriptionType.DefaultFaultGroupDescription;
        /// <summary>
        /// Brace-delimited tokens are replaced per item by GetComponentDesignator; any text outside
        /// braces is copied as it stands.
        /// </summary>
        public string RepairItemDisplayFormat { get; set; } = "{ItemName}";
        /// <summary>
        /// Only the count of this list is used here: each entry adds 15 to the node height.
        /// </summary>
        public List<string> FaultGroupItemAttributes { get; set; } = new List<string>();
        public List<string> FaultGroupAttributes { get; set; } = new List<string>();

        /// <summary>
        /// Scratch buffers reused by every GetComponentDesignator call; both are cleared at the
        /// start of each call, and the call returns a new string, so callers never see the buffer
        /// itself.
        /// </summary>
        StringBuilder ComponentDesignator = new StringBuilder(50);
        StringBuilder ReferenceBuilder = new StringBuilder(50);

        /// <summary>
        /// Sums fixed 15-unit rows for the name, size and each fault group attribute, plus the
        /// description's height. Example: name and size on, description off, two attributes gives
        /// 15 + 15 + 2 * 15 = 60.
        /// </summary>
        public int GetNodeHeightFromSettings(ProjectData design, NodeLayout node, int width)
        {
            // Nodes that are missing a step or execution, or that are not fault group steps, get
            // one 15-unit row and none of the settings apply.
            if (node == null || node.CurrentStep == null || node.CurrentStep.Execution == null || node.CurrentStep.Execution.ExecutionType != ExecutionType.FaultGroup)
            {
                return 15;
            }

            int height = 0;
            if (PaintFaultGroupName)
            {
                height = height + 15;
            }

            if (PaintFaultGroupSize)
            {
                height = height + 15;
            }

            if (PaintFaultGroupDescription)
            {
                // The casts assume a fault group step's execution is a
                // MaintenanceProcedureExecution.
                DiagnosticStep diagnosticStep = (DiagnosticStep)node.CurrentStep.GetDiagnosticStep();
                MaintenanceProcedureExecution mpStep = (MaintenanceProcedureExecution)diagnosticStep.Execution;
                MaintenanceProcedure repairProcedure = design.FindMaintenanceProcedureByID(mpStep.ID);
                string faultGroupDescription = string.Empty;
                switch (FaultGroupDescriptionType)
                {
                    case FaultGroupDescriptionType.ComponentList:
                        if (repairProcedure != null)
                        {
                            // One 20-unit row per action, even when its design item isn't found,
                            // which matches PaintDescription moving down 20 for every action.
                            height = height + (repairProcedure.Actions.Count * 20);
                        }
                        break;
                    // Builds the same comma-joined text that PaintDescription draws, so the
                    // wrapped height can be measured from it; actions with no matching item are
                    // skipped without leaving an empty slot.
                    case FaultGroupDescriptionType.CommonDeliminatedComponentList:
                        StringBuilder builder = new StringBuilder();
                        if (repairProcedure != null)
                        {
                            foreach (MaintenanceAction action in repairProcedure.Actions)
                            {
                                Item item = design.Items.Find(action.DesignItem);
                                if (item != null)
                                {
                                    if (builder.Length > 0)
                                    {
                                        builder.Append(",");
                                    }
                                    var componentDesignator = GetComponentDesignator(item);
                                    builder.Append(componentDesignator);
                                }
                            }
                        }
                        faultGroupDescription = builder.ToString();
                        break;
                    case FaultGroupDescriptionType.DefaultFaultGroupDescription:
                        var defaults = new DiagnosticDefaults();
                        var faultGroupDefaults = new DefaultFaultGroupDescriptions(defaults);
                        faultGroupDescription = faultGroupDefaults.GetDefaultFaultGroupDescription(design, diagnosticStep.FaultGroup);
                        break;
                    default:
                        break;
                }
                // Only the text-based description types reach here. ComponentList leaves the
                // string empty, so its rows aren't measured twice.
                if (!string.IsNullOrWhiteSpace(faultGroupDescription))
                {
                    var sbTypeface = SKTypeface.FromFamilyName("Arial", SKFontStyle.Normal);
                    // Measures with the same 8-point Arial font that PaintDescription draws with,
                    // then rounds up so the box can hold the last wrapped line.
                    using var sbFont = new SKFont(sbTypeface, 8f);
                    float textHeight = NodeLayout.MeasureWrappedTextHeight(faultGroupDescription, sbFont, width);
                    height += (int)Math.Ceiling(textHeight);
                }

            }

            height = height + (FaultGroupAttributes.Count * 15);

            // With every row setting off and no attributes, the node still keeps a minimum height
            // of 15.
            if (height == 0)
            {
                height = 15;
            }
            return height;
        }
        /// <summary>
        /// Fills bounds white and outlines them with a 1-pixel black stroke before any text, so the
        /// frame is drawn even when description painting is turned off.
        /// </summary>
        public void PaintDescription(SKCanvas canvas, ProjectData design, NodeLayout node, int width, SKRectI bounds)
        {
            using var paint = new SKPaint { Color = SKColors.White, Style = SKPaintStyle.Fill };
            canvas.DrawRect(bounds.Left, bounds.Top, bounds.Width, bounds.Height, paint);

            using var borderPaint = new SKPaint { Color = SKColors.Black, Style = SKPaintStyle.Stroke, StrokeWidth = 1f };
            canvas.DrawRect(bounds.Left, bounds.Top, bounds.Width, bounds.Height, borderPaint);

            if (!PaintFaultGroupDescription)
            {
                return;
            }

            // Unlike the height method, this does not check for a fault group step first; the
            // casts expect the node to already be one.
            DiagnosticStep diagnosticStep = node.CurrentStep.GetDiagnosticStep();
            MaintenanceProcedureExecution mpStep = (MaintenanceProcedureExecution)diagnosticStep.Execution;
            MaintenanceProcedure repairProcedure = design.FindMaintenanceProcedureByID(mpStep.ID);

            string faultGroupDescription = string.Empty;

            var sbTypeface = SKTypeface.FromFamilyName("Arial", SKFontStyle.Normal);
            using var sbFont = new SKFont(sbTypeface, 8f);
            using var paintText = new SKPaint(sbFont) { Color = SKColors.Black, IsAntialias = true };

            switch (FaultGroupDescriptionType)
            {
                case FaultGroupDescriptionType.ComponentList:
                    // Each component is drawn left-aligned, inset 18 from the left with its
                    // baseline 14 below the row top, and rows step down by 20.
                    int componentTop = bounds.Top;
                    int componentLeft = bounds.Left;

                    if (repairProcedure != null)
                    {
                        foreach (MaintenanceAction action in repairProcedure.Actions)
                        {
                            Item item = design.Items.Find(action.DesignItem);
                            if (item != null)
                            {
                                var componentDesignator = GetComponentDesignator(item);
                                canvas.DrawText(componentDesignator, componentLeft + 18, componentTop + 14, paintText);
                            }
                            // The row advances even when no item matched, keeping the layout in
                            // line with the 20-per-action height.
                            componentTop = componentTop + 20;
                        }
                    }
                    break;
                case FaultGroupDescriptionType.CommonDeliminatedComponentList:
                    StringBuilder builder = new StringBuilder();
                    if (repairProcedure != null)
                    {
                        foreach (MaintenanceAction action in repairProcedure.Actions)
                        {
                            Item item = design.Items.Find(action.DesignItem);
                            if (item != null)
                            {
                                if (builder.Length > 0)
                                {
                                    builder.Append(",");
                                }
                                var componentDesignator = GetComponentDesignator(item);
                                builder.Append(componentDesignator);
                            }
                        }
                    }
                    faultGroupDescription = builder.ToString();
                    break;
                case FaultGroupDescriptionType.DefaultFaultGroupDescription:
                    var defaults = new DiagnosticDefaults();
                    var faultGroupDefaults = new DefaultFaultGroupDescriptions(defaults);
                    faultGroupDescription = faultGroupDefaults.GetDefaultFaultGroupDescription(design, diagnosticStep.FaultGroup);
                    break;
                default:
                    break;
            }

            // Text descriptions are centred and wrapped within the whole bounds, so their
            // placement relies on the height reported by GetNodeHeightFromSettings.
            if (!string.IsNullOrWhiteSpace(faultGroupDescription))
            {
                NodeLayout.PaintCenteredWrappedText(
                    canvas, faultGroupDescription, sbFont, SKColors.Black,
                    bounds.Left, bounds.Top, bounds.Width, bounds.Height);
            }
        }
        /// <summary>
        /// Walks RepairItemDisplayFormat one character at a time, copying literal characters and
        /// replacing each {token} with the item's value. Example: format "{ItemName} ({Part})" for
        /// an item named R1 with an attribute whose template is named "part" and has value 10k
        /// yields "R1 (10k)".
        /// </summary>
        public string GetComponentDesignator(Item item)
        {
            ComponentDesignator.Clear();
            ReferenceBuilder.Clear();

            bool readingReference = false;
            string faultGroupDescription = RepairItemDisplayFormat;

            for (int i = 0; i < faultGroupDescription.Length; i++)
            {
                var next = faultGroupDescription[i];

                // A second '{' before a '}' drops any token text read so far and starts a new
                // token.
                if (next == '{')
                {
                    ReferenceBuilder.Clear();
                    readingReference = true;
                    continue;
                }
                else if (next == '}')
                {
                    // A '}' with no open token is dropped; it is neither copied nor substituted.
                    if (readingReference)
                    {
                        var searchValue = ReferenceBuilder.ToString();
                        if (searchValue.Equals("ItemName"))
                        {
                            ComponentDesignator.Append(item.Name);
                        }
                        else if (searchValue.Equals("ItemDescription"))
                        {
                            ComponentDesignator.Append(item.Description);
                        }
                        else if (!searchValue.Contains("Reliability"))
                        {
                            var search = searchValue.ToLower();
                            foreach (Attr attribute in item.Attributes)
                            {
                                if (attribute.Template.Name.ToLower().Equals(search))
                                {
                                    ComponentDesignator.Append(attribute.Value);
                                    break;
                                }
                            }
                        }
                    }
                    ReferenceBuilder.Clear();
                    readingReference = false;
                    continue;
                }
                else if (readingReference)
                {
                    ReferenceBuilder.Append(next);
                    continue;
                }
                else
                {
                    ComponentDesignator.Append(next);
                }

            }

            // An unclosed token at the end of the format is left in ReferenceBuilder and is not
            // part of the result.
            return ComponentDesignator.ToString();
        }
    }
}
