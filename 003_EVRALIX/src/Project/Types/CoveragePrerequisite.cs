/*
 * Represents a prerequisite element that records a coverage status, optionally tied to a failure
 * ID pointing at a function or at a failure mode. In binary it stores a version, a presence flag,
 * the failure ID when present, and the status as one byte. In XML the failure ID becomes a
 * Function_ID or FailureMode_ID element according to its type, and the status is written as a
 * DiagML string. Import rebuilds the failure ID from whichever of those two elements it meets.
 */
using System;
using EVRALIX.Serialization;
using System.Xml;
using EVRALIX.Xml;
using EVRALIX.Project.Types.Prerequisites;

namespace EVRALIX.Project.Types
{
    public class CoveragePrerequisite : AbstractPrerequisiteElement, IDSISerializer, IXmlReader
    {
        public override PrerequisiteElementType ElementType => PrerequisiteElementType.CoveragePrequiste;
        public PrerequisiteFailureID? FailureID { get; set; }
        public PrerequisiteCoverageStatus Status { get; set; }

        public CoveragePrerequisite()
        {
            FailureID = null;
            // These defaults also persist through XML import when the Status element is missing or
            // cannot be parsed.
            Status = PrerequisiteCoverageStatus.ProvenGood;
        }

        private static readonly short FILEVER = 100;
        public override void Read(ProjectReader reader)
        {
            short ver = reader.ReadInt16();
            // The boolean presence flag written by Write decides whether a failure ID follows;
            // when it is false, FailureID keeps its current value.
            if (reader.ReadBoolean())
            {
                FailureID = reader.ReadObject<PrerequisiteFailureID>();
            }
            // The status is stored as one byte, so Write truncates any enum value outside 0–255
            // before it is read back here.
            Status = (PrerequisiteCoverageStatus)reader.ReadByte();
        }

        public override int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            int numBytes = 0;
            if (FailureID != null)
            {
                writer.Write(true);
                numBytes += FailureID.Write(writer);
            }
            else
            {
                writer.Write(false);
            }
            writer.Write((byte)Status);

            // The 4 is 2 bytes for the version, 1 for the presence flag and 1 for the status byte,
            // plus whatever size FailureID.Write reports.
            return 4 + numBytes;
        }

        public override bool Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("Function_ID"))
            {
                int funcID = reader.ReadIntNodeValue(NodeName);
                // If both Function_ID and FailureMode_ID appear, the later element replaces the
                // earlier failure ID.
                FailureID = new PrerequisiteFailureID(FailureIDType.Function, funcID);
            }
            else if (NodeName.Equals("FailureMode_ID"))
            {
                int failureID = reader.ReadIntNodeValue(NodeName);
                FailureID = new PrerequisiteFailureID(FailureIDType.FailureMode, failureID);
            }
            else if (NodeName.Equals("Status"))
            {
                // An unrecognised status string leaves Status unchanged, but the element is still
                // reported as handled.
                if (PrerequisiteCoverageStatusClass.TryParseDiagMLString(
                                        reader.ReadTextNodeValue(NodeName) ?? string.Empty,
                                        out var coverageStatus))
                {
                    Status = coverageStatus;
                }
            }
            else
            {
                return false;
            }
            return true;
        }

        public override void WriteXml(XmlWriter writer, string localName)
        {
            writer.WriteStartElement(localName);
            if (FailureID != null)
            {
                if (FailureID.IDType == FailureIDType.Function)
                    writer.WriteElementString("Function_ID", FailureID.ID.ToString());
                else
                    writer.WriteElementString("FailureMode_ID", FailureID.ID.ToString());
            }
            writer.WriteElementString("Status", Status.ToDiagMLString());
            writer.WriteEndElement();
        }
    }
}
