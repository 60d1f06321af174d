/*
 * Lets a DiagnosticStep be used as an AbstractStep. Every overridden property reads and writes
 * straight through to the parent, so the wrapper keeps no copy of those values, and edits made
 * through any wrapper of the same parent show on all of them. Only default view lookup has its own
 * logic, which falls back along the chain of prior ChildSteps.
 */
using System;
using SkiaSharp;
using System.ComponentModel;
using EVRALIX.Project.Scripting;
using EVRALIX.Project.Views;

namespace EVRALIX.Project.Diagnostics
{
    public class ChildStep : AbstractStep
    {
        /// <summary>
        /// The parent is stored without a null check, so a null parent fails only later, on the
        /// first forwarded property access.
        /// </summary>
        public ChildStep(DiagnosticStep parent)
        {
            this.Parent = parent;
        }

        public DiagnosticStep Parent { get; private set; }

        public override int ID
        {
            get
            {
                return Parent.ID;
            }

            set
            {
                // Setting a child's ID changes the parent's ID, which also changes where
                // CompareByID places every wrapper of that parent.
                Parent.ID = value;
            }
        }

        public override string Name
        {
            get
            {
                return Parent.Name;
            }

            set
            {
                Parent.Name = value;
            }
        }

        public override string Description
        {
            get
            {
                return Parent.Description;
            }

            set
            {
                Parent.Description = value;
            }
        }

        public override StepExecution Execution
        {
            get
            {
                return Parent.Execution;
            }

            set
            {
                Parent.Execution = value;
            }
        }

        public override ItemStatusData ItemStatusData
        {
            get
            {
                return Parent.ItemStatusData;
            }

            set
            {
                Parent.ItemStatusData = value;
            }
        }

        public override ScriptActionCollection ScriptReferences
        {
            get
            {
                return Parent.ScriptReferences;
            }

            set
            {
                Parent.ScriptReferences = value;
            }
        }

        public override DescriptionTypeAction DescriptionTypeReference
        {
            get
            {
                return Parent.DescriptionTypeReference;
            }

            set
            {
                Parent.DescriptionTypeReference = value;
            }
        }

        public override Maintenance.FaultGroup FaultGroup
        {
            get
            {
                return Parent.FaultGroup;
            }

            set
            {
                Parent.FaultGroup = value;
            }
        }

        public override string PriorStepOutcomeID
        {
            get
            {
                return Parent.PriorStepOutcomeID;
            }

            set
            {
                Parent.PriorStepOutcomeID = value;
            }
        }

        public override ScriptedObjectObjectScriptCollection Scripts
        {
            get
            {
                return Parent.Scripts;
            }

            set
            {
                Parent.Scripts = value;
            }
        }

        public override bool IsDetectionTest
        {
            get
            {
                return Parent.IsDetectionTest;
            }

            set
            {
                Parent.IsDetectionTest = value;
            }
        }

        public override SKPointI TopLeft
        {
            get
            {
                return Parent.TopLeft;
            }

            set
            {
                Parent.TopLeft = value;
            }
        }

        public override SKPointI BottomRight
        {
            get
            {
                return Parent.BottomRight;
            }

            set
            {
                Parent.BottomRight = value;
            }
        }

        public override bool IsBackPainted
        {
            get
            {
                return Parent.IsBackPainted;
            }

            set
            {
                Parent.IsBackPainted = value;
            }
        }

        /// <summary>
        /// For example, Name "Pressure" and Description "Valve" give "Pressure : Valve", while an
        /// empty Description gives just "Pressure".
        /// </summary>
        public override string ToString()
        {
            var desc = Name;
            if (Description.Length > 0)
            {
                desc += $" : {Description}";
            }
            return desc;
        }

        /// <summary>
        /// Fits Comparison&lt;ChildStep&gt;, so List.Sort can order children by ascending parent
        /// ID; equal IDs compare as 0 and keep no fixed order.
        /// </summary>
        public static int CompareByID(ChildStep A, ChildStep B)
        {
            return A.ID.CompareTo(B.ID);
        }

        public override PanelLayout FindDefaultView(PanelType panelType)
        {
            PanelLayout result = DefaultViews.FindDefaultView(panelType);

            // The walk goes on only while nothing is found and the prior step is a ChildStep; any
            // other prior, or none, ends it with the result still null.
            for (ChildStep prior = PriorStep as ChildStep; result == null && prior != null; prior = prior.PriorStep as ChildStep)
            {
                result = prior.FindDefaultView(panelType);
                // A prior step's layout is inherited only if AllSucceedingNodes is set; otherwise
                // the search moves one step further back. For steps A→B→C, suppose C has no view,
                // B's view has the flag false and A's has it true: C gets A's view.
                if (result != null && result.AllSucceedingNodes == false)
                {
                    result = null;
                }
            }
            return result;

        }

        /// <summary>
        /// This is the same search as the panelType overload, keyed by ViewDetails, so a change to
        /// the inheritance rule belongs in both.
        /// </summary>
        public override PanelLayout FindDefaultView(ViewDetails details)
        {
            PanelLayout result = DefaultViews.FindDefaultView(details);

            for (ChildStep prior = PriorStep as ChildStep; result == null && prior != null; prior = prior.PriorStep as ChildStep)
            {
                result = prior.FindDefaultView(details);
                if (result != null && result.AllSucceedingNodes == false)
                {
                    result = null;
                }
            }
            return result;
        }

    }
}
