/*
 * Keeps fault groups sorted by ID, hands out new IDs and tracks whether the set needs saving.
 * Adding a new group gives it the next ID above the highest and sets UpdateRequired, whose change
 * raises UpdateStateChanged; ResetUpdateRequired clears the flag for the collection and for each
 * group. Groups arrive from Xml one node at a time through Import, or from the embedded binary
 * form, written as a version, a count and then each group.
 */
using System;
using EVRALIX.Project.Design;
using EVRALIX.Project.Diagnostics;
using EVRALIX.Project.IDs;
using EVRALIX.Serialization;
using EVRALIX.Workbench;
using EVRALIX.Workbench.Defaults;
using EVRALIX.Xml;

namespace EVRALIX.Project.Maintenance
{
    /// <summary>
    /// Fault groups kept in ascending ID order.
    /// </summary>
    public class FaultGroupCollection : SortedIIDListBase<FaultGroup>, IXmlReader, IDSIEmbeddedSerializer, IDisposable
    {
        /// <summary>
        /// Written ahead of the groups; ReadEmbeddedFormat reads this 16-bit value back and
        /// discards it.
        /// </summary>
        static readonly short EmbeddedFILEVER = 100;

        public event EventHandler UpdateStateChanged;

        bool updateRequired;
        public bool UpdateRequired
        {
            get => updateRequired;
            set
            {
                // The event fires only on a real change, so setting true twice in a row raises it
                // once.
                if (updateRequired != value)
                {
                    updateRequired = value;
                    UpdateStateChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public void ResetUpdateRequired()
        {
            // Sets the field rather than the property, so clearing does not raise
            // UpdateStateChanged.
            updateRequired = false;
            foreach (FaultGroup group in this)
                group.ResetUpdateRequired();
        }

        /// <summary>
        /// The group with the lowest ID, or null when there is none.
        /// </summary>
        public FaultGroup FirstFaultGroup => Count > 0 ? this[0] : null;

        /// <summary>
        /// One above the highest ID in use.
        /// </summary>
        int NextID => Count > 0 ? this[Count - 1].ID + 1 : 1;

        public FaultGroup AddNewFaultGroup(FaultGroupLocation location, WorkbenchDiagnostic diagnostic)
        {
            // NextID relies on the ascending order: with IDs 1, 2 and 5 the new group gets 6, an
            // empty collection starts at 1, and gaps below the highest ID are not refilled.
            var group = new FaultGroup(NextID, location, diagnostic);
            Add(group);
            UpdateRequired = true;
            return group;
        }

        public FaultGroup AddNewFaultGroup(FaultGroupLocation location, ProjectData design, DiagnosticStep diagnosticStep, DiagnosticDefaults defaults)
        {
            var group = new FaultGroup(NextID, location, design, diagnosticStep, defaults);
            Add(group);
            UpdateRequired = true;
            return group;
        }

        public bool Import(MlReader reader, string NodeName)
        {
            // Any other node returns false so the caller can handle it; Add keeps the ID order.
            if (!NodeName.Equals("FaultGroup"))
                return false;
            Add(reader.ReadClassData<FaultGroup>(NodeName));
            return true;
        }

        public void ReadEmbeddedFormat(ProjectReader reader)
        {
            reader.ReadInt16(); // embedded version
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                // Null results are skipped; groups are appended unsorted and the single Sort after
                // the loop restores ID order.
                FaultGroup group = reader.ReadEmbeddedObject<FaultGroup>();
                if (group != null)
                    NonSortedAdd(group);
            }
            Sort();
        }

        public int WriteEmbeddedFormat(ProjectWriter writer)
        {
            writer.Write(EmbeddedFILEVER);
            writer.Write(Count);
            // 6 counts the 2-byte version and the 4-byte count; each group adds the size
            // WriteEmbeddedObject reports.
            int size = 6;
            foreach (FaultGroup group in this)
                size += writer.WriteEmbeddedObject(group);
            return size;
        }

        public void Dispose()
        {
            // Listeners are dropped first, then each group is disposed and the list emptied.
            UpdateStateChanged = null;
            foreach (FaultGroup group in this)
                group.Dispose();
            Clear();
        }
    }
}
