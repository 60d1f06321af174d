using System.Collections.Generic;

using EVRALIX.Project.Design;
using EVRALIX.Project.Design.Suspects;
using EVRALIX.Xml;

namespace EVRALIX.Project.Diagnostics
{
    /// <summary>
    /// The suspects a diagnosis has reached: root functions, root failure modes, repair items with
    /// their isolated failure probabilities, and the suspected connections on either side.
    /// </summary>
    public class SuspectedFailures : IXmlReader
    {
        public RootFailureCollection SuspectedFunctions { get; set; } = new RootFailureCollection();
        public RootFailureCollection SuspectedFailureModes { get; set; } = new RootFailureCollection();
        public RootFailureCollection RepairItems { get; set; } = new RootFailureCollection();
        public SuspectedConnectionCollection DownstreamConnections { get; set; } = new SuspectedConnectionCollection();
        public SuspectedConnectionCollection UpstreamConnections { get; set; } = new SuspectedConnectionCollection();

        /// <summary>
        /// How many maintenance procedures were reached to find these suspects.
        /// </summary>
        public int MaintenanceCount { get; set; }

        /// <summary>
        /// True when any function, failure mode or repair item is suspected.
        /// </summary>
        public bool HasSuspects => SuspectedFunctions.Count > 0 || SuspectedFailureModes.Count > 0 || RepairItems.Count > 0;

        /// <summary>
        /// True when the item is among the suspected repair items.
        /// </summary>
        public bool IsRepairItem(int itemID) => RepairItems.Contains(itemID);

        public void Clear()
        {
            SuspectedFunctions.Clear();
            SuspectedFailureModes.Clear();
            RepairItems.Clear();
            DownstreamConnections.Clear();
            UpstreamConnections.Clear();
            MaintenanceCount = 0;
        }

        /// <summary>
        /// Marks every suspect as isolated, or as not isolated.
        /// </summary>
        public void SetIsolated(bool isolated)
        {
            SuspectedFunctions.ForEach(f => f.Isolated = isolated);
            SuspectedFailureModes.ForEach(f => f.Isolated = isolated);
            RepairItems.ForEach(f => f.Isolated = isolated);
        }

        public void AddFailureToSuspectedFunctions(int functionID)
        {
            SuspectedFunctions.Add(functionID, false);
        }

        public void AddFailureToSuspectedFailureModes(int failureModeID)
        {
            SuspectedFailureModes.Add(failureModeID, false);
        }

        public void AddDownstreamConnection(SuspectedConnection connection)
        {
            DownstreamConnections.Add(connection);
        }

        public void AddUpstreamConnection(SuspectedConnection connection)
        {
            UpstreamConnections.Add(connection);
        }

        /// <summary>
        /// Adds the item as a repair item; an item already present gets the probability added to
        /// its own.
        /// </summary>
        public void AddItemProbToRepairItems(int itemID, bool isolated, double isolatedFailProb)
        {
            RepairItems.Add(itemID, isolated, isolatedFailProb);
        }

        /// <summary>
        /// Merges the suspects of another set into this one.
        /// </summary>
        public void AddSuspectedFailures(SuspectedFailures other)
        {
            if (other == null || other == this)
                return;
            foreach (RootFailure f in other.SuspectedFunctions)
                SuspectedFunctions.Add(f.SuspectID, f.Isolated);
            foreach (RootFailure f in other.SuspectedFailureModes)
                SuspectedFailureModes.Add(f.SuspectID, f.Isolated);
            foreach (RootFailure f in other.RepairItems)
                RepairItems.Add(f.SuspectID, f.Isolated, (f as RepairItem)?.IsolatedFailProb ?? 0.0);
            AddSuspectedConnections(other.DownstreamConnections, other.UpstreamConnections);
            MaintenanceCount += other.MaintenanceCount;
        }

        public void AddSuspectedConnections(SuspectedConnections connections)
        {
            if (connections != null)
                AddSuspectedConnections(connections.DownstreamInputs, connections.UpstreamInputs);
        }

        void AddSuspectedConnections(SuspectedConnectionCollection downstream, SuspectedConnectionCollection upstream)
        {
            DownstreamConnections.AddRange(downstream);
            UpstreamConnections.AddRange(upstream);
        }

        /// <summary>
        /// The suspect tree: the root items reached from the suspected failure modes and functions,
        /// each with its children.
        /// </summary>
        public List<object> GetSuspects(ProjectData design)
        {
            var roots = new List<object>();
            foreach (RootFailure f in SuspectedFailureModes)
                AddRoot(roots, design.FailureModes.Find(f.SuspectID));
            foreach (RootFailure f in SuspectedFunctions)
                AddRoot(roots, design.Functions.Find(f.SuspectID));
            return roots;
        }

        void AddRoot(List<object> roots, IParentItemObject child)
        {
            // Failures not attached to a design item cannot form a root list.
            if (child?.ParentItemObject == null)
                return;
            SuspectItem item = SuspectItem.GetRootList(child, RepairItems, this);
            if (item != null)
                SuspectItem.AddOrInsertItemList(roots, item);
        }

        /// <summary>
        /// Reads a reasoner reply: RepairItem_ID elements (with an optional "prob" attribute),
        /// FailureMode_ID and Function_ID elements.
        /// </summary>
        public bool Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("RepairItem_ID"))
            {
                string prob = reader.ReadAttributeNonBlankingTextValue("prob");
                double.TryParse(prob, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double p);
                RepairItems.Add(reader.ReadIntNodeValue(NodeName), false, p);
            }
            else if (NodeName.Equals("FailureMode_ID"))
            {
                SuspectedFailureModes.Add(reader.ReadIntNodeValue(NodeName), false);
            }
            else if (NodeName.Equals("Function_ID"))
            {
                SuspectedFunctions.Add(reader.ReadIntNodeValue(NodeName), false);
            }
            else
            {
                return false;
            }
            return true;
        }
    }
}
