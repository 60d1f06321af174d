using System.Collections.Generic;
using System.Linq;
using EVRALIX.Project.Diagnostics;
using EVRALIX.Project.Maintenance;
using EVRALIX.Serialization;
using EVRALIX.Workbench;

namespace EVRALIX.EmbeddedFormat
{
    /// <summary>
    /// The fault groups reached by the maintenance steps of a design, gathered for the embedded
    /// format. It writes the layout FaultGroupCollection.ReadEmbeddedFormat reads: the version,
    /// the count, then each group as an embedded object.
    /// </summary>
    public class EmbeddedFaultGroupCollection : IDSIEmbeddedSerializer
    {
        private static readonly short EmbeddedFILEVER = 100;
        private readonly List<FaultGroup> _list = new List<FaultGroup>();

        /// <summary>
        /// Adds the step's fault group once; a step without one takes the diagnostic's group that
        /// lists the step among its locations.
        /// </summary>
        public void Add(DiagnosticStep step, WorkbenchDiagnostic diagnostic)
        {
            FaultGroup group = step.FaultGroup
                ?? diagnostic?.FaultGroups.FirstOrDefault(g => g.Locations.Any(l => l.DiagnosticStep == step));
            if (group != null && !_list.Contains(group))
                _list.Add(group);
        }

        public void ReadEmbeddedFormat(ProjectReader reader)
        {
            reader.ReadInt16();
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                FaultGroup group = reader.ReadEmbeddedObject<FaultGroup>();
                if (group != null)
                    _list.Add(group);
            }
        }

        public int WriteEmbeddedFormat(ProjectWriter writer)
        {
            writer.Write(EmbeddedFILEVER);
            writer.Write(_list.Count);
            int size = 6;
            foreach (FaultGroup group in _list)
                size += writer.WriteEmbeddedObject(group);
            return size;
        }
    }
}
