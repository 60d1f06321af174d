/*
 * Works out pixel heights for diagnostic-step nodes from paint settings, and keeps node layouts in
 * a list sorted by step ID so they can be found by binary search. NodePaintPaintSettings chooses a
 * height by the step's execution type. It hands test steps to TestNodePaintSettings and fault
 * groups to FaultGroupNodePaintSettings, and falls back to 15. TestNodePaintSettings adds fixed
 * line heights for enabled labels, measured wrapped text for descriptions, and 15 per listed
 * parameter. SortedNodeLayoutCollection keeps its order on every insert, which is what lets Find
 * bisect.
 */
using System;
using System.Collections.Generic;
using EVRALIX.Project;
using EVRALIX.Project.Diagnostics;
using EVRALIX.Project.Tests;
using EVRALIX.Project.Types;
using SkiaSharp;

namespace DesignViewer.Diagnostics.Nodes
{
    public class NodePaintPaintSettings
    {
        public int NodeWidth { get; set; }
        public TestNodePaintSettings TestSettings { get; set; }

        public FaultGroupNodePaintSettings FaultGroupSettings { get; set; }

        public NodePaintPaintSettings()
        {
            NodeWidth = 200;
            TestSettings = new TestNodePaintSettings();
            FaultGroupSettings = new FaultGroupNodePaintSettings();
        }

        /// <summary>
        /// Returns 15 when the node has no current step or execution, when the execution type has
        /// no case below, and when a fault group is given a null design, since that break falls
        /// through to the final return.
        /// </summary>
        public int CalculateHeightFromSettings(ProjectData design, NodeLayout node)
        {
            if (node.CurrentStep == null || node.CurrentStep.Execution == null) return 15;

            switch (node.CurrentStep.Execution.ExecutionType)
            {
                case ExecutionType.Test:
                    return TestSettings.GetNodeHeightFromSettings(node, NodeWidth);
                case ExecutionType.TestOnPrimaryInput:
                    return TestSettings.GetNodeHeightFromSettings(node, NodeWidth);
                case ExecutionType.FaultGroup:
                    if (design != null) return FaultGroupSettings.GetNodeHeightFromSettings(design, node, NodeWidth);
                    break;
                default:
                    return 15;
            }

            return 15;
        }
    }

    /// <summary>
    /// Event data that carries the node chosen by a selection.
    /// </summary>
    public class NodeSelectedArgs : EventArgs
    {
        public NodeSelectedArgs(NodeLayout selectedNode)
        {
            SelectedNode = selectedNode;
        }

        public NodeLayout SelectedNode { get; private set; }
    }

    public class SortedNodeLayoutCollection
    {
        private readonly List<NodeLayout> AllNodes = new List<NodeLayout>();

        /// <summary>
        /// Ensures that all-nodes collections have a sorted order so that they can be searched through using a binary
        /// search for maximum performance.
        /// </summary>
        public bool AddToAllNodes(NodeLayout node)
        {
            // A node with step ID 0 is rejected with false and so is never stored, which means
            // Find(0) always returns null.
            int key = node.DiagnosticStep_ID;
            if (key == 0) return false;

            //algorithm from https://algs4.cs.princeton.edu/11model/BinarySearch.java.html
            int lower = 0;
            int higher = AllNodes.Count;
            int middle;

            // Lower-bound search for the first index whose ID is not less than key. With IDs
            // [3,7,9] and key 8, middle 1 (7<8) sets lower to 2, then middle 2 (9>=8) sets higher
            // to 2, so the node is inserted at 2, giving [3,7,8,9].
            while (lower < higher)
            {
                middle = lower + (higher - lower) / 2;
                if (AllNodes[middle].DiagnosticStep_ID < key)
                {
                    lower = middle + 1;
                }
                else
                {
                    higher = middle;
                }
            }

            // Duplicate IDs are refused, so each ID appears at most once and Find has a single
            // match to return.
            if (lower < AllNodes.Count && AllNodes[lower].DiagnosticStep_ID == key)
            {
                return false;
            }

            // lower equals Count when key is larger than every stored ID, so the node is appended.
            if (lower >= AllNodes.Count)
            {
                AllNodes.Add(node);
            }
            else
            {
                AllNodes.Insert(lower, node);
            }

            return true;
        }

        public NodeLayout Find(AbstractStep step)
        {
            return Find(step.ID);
        }

        public NodeLayout Find(DiagnosticStep step)
        {
            return Find(step.ID);
        }

        /// <summary>
        /// Uses the same lower-bound search as AddToAllNodes, so it relies on the ascending order
        /// that insert keeps. Returns null when the ID is absent.
        /// </summary>
        public NodeLayout Find(int stepID)
        {
            //algorithm from https://algs4.cs.princeton.edu/11model/BinarySearch.java.html
            int lower = 0;
            int higher = AllNodes.Count;
            int middle;

            while (lower < higher)
            {
                middle = lower + (higher - lower) / 2;
                if (AllNodes[middle].DiagnosticStep_ID < stepID)
                {
                    lower = middle + 1;
                }
                else
                {
                    higher = middle;
                }
            }

            if (lower < AllNodes.Count && AllNodes[lower].DiagnosticStep_ID == stepID)
            {
                return AllNodes[lower];
            }

            return null;
        }

        public void Clear()
        {
            AllNodes.Clear();
        }

        /// <summary>
        /// Positions follow ascending step ID, not the order nodes were added.
        /// </summary>
        public NodeLayout this[int index] => AllNodes[index];

        public int Count => AllNodes.Count;

        public SortedNodeLayoutCollection()
        {
        }

        /// <summary>
        /// Sets the same IsActive value on every stored node.
        /// </summary>
        public void SetNodeIsActive(bool isActive)
        {
            int i = AllNodes.Count;
            while (--i >= 0)
            {
                AllNodes[i].IsActive = isActive;
            }
        }
    }

    public class TestNodePaintSettings
    {
        public bool PaintTestNodeName { get; set; }
        public bool PaintTestName { get; set; }
        public bool PaintTestDescription { get; set; }
        /// <summary>
        /// Only the number of entries affects height, at 15 each.
        /// </summary>
        public List<string> TestParameters { get; private set; }
        public bool PaintOutcomeName { get; set; }
        public bool PaintOutcomeDescription { get; set; }

        public TestNodePaintSettings()
        {
            PaintTestNodeName = true;
            PaintTestName = true;
            PaintTestDescription = false;
            TestParameters = new List<string>();
            PaintOutcomeName = false;
            PaintOutcomeDescription = false;
        }

        public int GetNodeHeightFromSettings(NodeLayout node, int width)
        {
            // Returns 15 for a missing node or step, or when the execution is not a TestExecution.
            if (node == null || node.CurrentStep == null || !(node.CurrentStep.Execution is TestExecution execution)) return 15;

            int result = 0;
            if (PaintTestNodeName) result += 15;
            if (PaintTestName) result += 20;
            if (PaintOutcomeName) result += 15;

            Test test = execution.Test;
            if (test != null)
            {
                // A Tahoma 11 font is created for each call and disposed afterwards. Descriptions
                // wrap at the node width minus 6.
                using (var font = new SKFont(SKTypeface.FromFamilyName("Tahoma", SKFontStyle.Normal), 11f, 1f, 0f))
                {
                    if (PaintTestDescription)
                    {
                        string desc = test.Description;
                        if (!string.IsNullOrWhiteSpace(desc))
                        {
                            float descHeight = NodeLayout.MeasureWrappedTextHeight(desc, font, width - 6);
                            result += (int)Math.Ceiling(descHeight);
                        }
                    }
                    if (PaintOutcomeDescription)
                    {
                        // FailOutcome is a 1-based index into FailSteps; 0 or an index past the
                        // end adds no outcome description.
                        if (node.FailOutcome > 0 && node.FailOutcome <= execution.FailSteps.Count)
                        {
                            NextTestStep nextOutcome = execution.FailSteps[node.FailOutcome - 1];
                            // A null Procedure makes outcome null, so nothing is added.
                            TestOutcome outcome = test.Procedure?.Outcomes.Find(nextOutcome.Outcome_ID);
                            if (outcome != null)
                            {
                                string desc = outcome.Description;
                                if (!string.IsNullOrWhiteSpace(desc))
                                {
                                    float descHeight = NodeLayout.MeasureWrappedTextHeight(desc, font, width - 6);
                                    result += (int)Math.Ceiling(descHeight);
                                }
                            }
                        }
                    }
                }
            }

            result += TestParameters.Count * 15;

            // With the default flags and no parameters the height is 15+20=35. With every flag off
            // and no parameters it would be 0, so it is raised to 15 to keep a visible node.
            if (result == 0) result = 15;

            return result;
        }

    }

}
