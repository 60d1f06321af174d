/*
 * Collects everything a test implementation references: measurement, stimulus and resource IDs,
 * limit sets, condition matches, operations and triggered actions. Import fills these from XML
 * child nodes, turning text names into integer IDs through the main loader's sorted ID lists.
 * WriteXml writes them back inside an Implementation element. Read and Write carry the same
 * collections in the binary format, and Read checks the stored version so that older files without
 * the later sections still load.
 */
using System;
using System.Xml;

using EVRALIX.Xml;
using EVRALIX.Collections;
using EVRALIX.Serialization;
using EVRALIX.Enums;
using static EVRALIX.Project.Tests.Implement.Implementation;

namespace EVRALIX.Project.Tests.Implement
{
    public class Implementation : IXmlReader, IDSISerializer
    {
        /// <summary>
        /// Current binary layout version; Read also accepts earlier layouts by skipping the
        /// sections they lack.
        /// </summary>
        private static readonly Int16 FILEVER = 103;

        #region EVRALIX_Members
        public SortedIntList MeasurementIDs { get; set; } = new SortedIntList();
        public SortedIntList StimulusIDs { get; set; } = new SortedIntList();
        public LimitSetCollection LimitSets { get; set; } = new LimitSetCollection();
        public SortedIntList ResourceIDs { get; set; } = new SortedIntList();
        public ConditionMatchCollection ConditionIDs { get; set; } = new ConditionMatchCollection();

        public OperationCollection Operations { get; set; } = new OperationCollection();
        public TriggeredActionCollection TriggeredActions { get; set; } = new TriggeredActionCollection();
        #endregion

        #region XML Support
        public Implementation()
        {
        }
        public Boolean Import(MlReader reader, String NodeName)
        {
            if (NodeName.Equals("Measurement_ID"))
            {
                String nv = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
                // The name is resolved to an ID, added to the loader's list if new, then recorded
                // here; with no main loader the ID is 0.
                this.MeasurementIDs.Add(ProjectLoader.MainLoader?.SortedMeasurementIDs.FindorAddID(nv) ?? 0);
            }
            else if (NodeName.Equals("Stimulus_ID"))
            {
                String nv = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
                this.StimulusIDs.Add(ProjectLoader.MainLoader?.SortedStimuliIDs.FindorAddID(nv) ?? 0);
            }
            else if (NodeName.Equals("LimitSet"))
            {
                LimitSet? ls = reader.ReadClassData<LimitSet>(NodeName);
                if (ls != null) this.LimitSets.Add(ls);
            }
            else if (NodeName.Equals("Resource_ID"))
            {
                String nv = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
                this.ResourceIDs.Add(ProjectLoader.MainLoader?.SortedResourceIDs.FindorAddID(nv) ?? 0);
            }
            else if (NodeName.Equals("Condition_ID"))
            {
                // The condition role defaults to Precondition when the type attribute is missing
                // or not recognised.
                ConditionType ct = ConditionType.Precondition;
                if (reader.Reader.HasAttributes)
                {
                    while (reader.Reader.MoveToNextAttribute()) // Read the attributes.
                    {
                        if (reader.Reader.Name.Equals("type") && !ConditionTypeClass.TryParseString(reader.Reader.Value, out ct))
                        {
                            ct = ConditionType.Precondition;
                        }
                    }
                    // Move back to the element so its integer content can be read.
                    reader.Reader.MoveToElement();
                }
                // Here the ID is read as a number, matching what ConditionMatch.WriteXml writes,
                // rather than resolved by name.
                ConditionMatch cm = new ConditionMatch(ct, reader.ReadIntNodeValue(NodeName));
                this.ConditionIDs.Add(cm);
            }
            else if (NodeName.Equals("Operation") || NodeName.Equals("Opeartion"))
            {
                // Both spellings of the node name lead here, so files using either load as
                // operations.
                Operation? op = reader.ReadClassData<Operation>(NodeName);
                if (op != null) this.Operations.Add(op);
            }
            else if (NodeName.Equals("Triggered_Action"))
            {
                TriggeredAction? tra = reader.ReadClassData<TriggeredAction>(NodeName);
                if (tra != null) this.TriggeredActions.Add(tra);
            }
            else
            {
                return false;
            }
            return true;
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("Implementation");
            // IDs are written as numbers, not names.
            foreach (int m in this.MeasurementIDs)
            {
                writer.WriteElementString("Measurement_ID", m.ToString());
            }
            foreach (int m in this.StimulusIDs)
            {
                writer.WriteElementString("Stimulus_ID", m.ToString());
            }
            foreach (LimitSet m in this.LimitSets)
            {
                m.WriteXml(writer);
            }
            foreach (int m in this.ResourceIDs)
            {
                writer.WriteElementString("Resource_ID", m.ToString());
            }
            foreach (ConditionMatch m in this.ConditionIDs)
            {
                m.WriteXml(writer);
            }
            // Triggered actions are written after operations; Import accepts
            // Triggered_Action.
            foreach (var op in this.Operations)
            {
                op.WriteXml(writer);
            }
            foreach (TriggeredAction tra in this.TriggeredActions)
            {
                tra.WriteXml(writer);
            }

            writer.WriteEndElement();
        }
        #endregion EVRALIX_Xml

        #region EVRALIX_Serializer
        public void Read(ProjectReader reader)
        {
            // The stored version decides which sections follow.
            Int16 fileVer = reader.ReadInt16();


            // Measurement IDs and limit sets are read for every version.
            this.MeasurementIDs.Read(reader);
            reader.ReadClassData<LimitSetCollection>(this.LimitSets);
            // Layouts before 102 stop after the limit sets, leaving the other collections empty.
            if (fileVer >= 102)
            {
                this.StimulusIDs.Read(reader);
                this.ResourceIDs.Read(reader);
                reader.ReadClassData<ConditionMatchCollection>(this.ConditionIDs);
                reader.ReadClassData<OperationCollection>(this.Operations);
            }
            // Triggered actions are read only from version 103 on.
            if (fileVer >= 103)
            {
                reader.ReadClassData<TriggeredActionCollection>(this.TriggeredActions);
            }
        }

        public Int32 Write(ProjectWriter writer)
        {
            // Write always produces the version-103 layout, in the same order Read consumes it.
            writer.Write(FILEVER);
            Int32 size = MeasurementIDs.Write(writer);
            size += writer.WriteObject(this.LimitSets);
            size += StimulusIDs.Write(writer);
            size += ResourceIDs.Write(writer);
            size += writer.WriteObject(this.ConditionIDs);
            size += writer.WriteObject(this.Operations);
            size += writer.WriteObject(this.TriggeredActions);
            // 2 adds the version tag to the sizes returned by each section.
            return 2 + size;
        }
        #endregion
    }
}
