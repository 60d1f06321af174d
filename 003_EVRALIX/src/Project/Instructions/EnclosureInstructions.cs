/*
 * Holds the expected cost and time for an enclosure instruction and persists them on top of
 * AbstractInstructions in two forms: a binary stream through Read and Write, and XML through
 * Import and WriteXml. Each form lets the base class handle its part first, except WriteXml, which
 * writes Enclosure_ID before the base elements. Property setters flag UpdateRequired only on real
 * changes, while Read assigns the fields directly.
 */
using EVRALIX.Serialization;
using EVRALIX.Xml;
using System;
using System.Xml;

namespace EVRALIX.Project.Instructions
{
    public class EnclosureInstructions : AbstractInstructions, IDSISerializer, IXmlReader
    {
        private double expectedCost;
        private double expectedTime;
        /// <summary>
        /// Version tag written ahead of this class's binary fields, after the base data.
        /// </summary>
        private static readonly Int16 FILEVER = 100;

        /// <summary>
        /// Kind of Module on top of which this instruction will be added
        /// </summary>
        public override InstructionType InstructionType
        {
            get
            {
                return InstructionType.Enclosure;
            }
        }

        /// <summary>
        /// Expected cost
        /// </summary>
        public double ExpectedCost
        {
            get { return expectedCost; }
            set
            {
                if (expectedCost != value)
                {
                    expectedCost = value;
                    UpdateRequired = true;
                }
            }
        }

        /// <summary>
        /// Expected Time
        /// </summary>
        public double ExpectedTime
        {
            get { return expectedTime; }
            set
            {
                if (expectedTime != value)
                {
                    expectedTime = value;
                    UpdateRequired = true;
                }
            }
        }

        public EnclosureInstructions()
            : base()
        {
        }

        public override void Read(ProjectReader reader)
        {
            // First Read BaseClass
            base.Read(reader);

            // The order must mirror Write: base data, version, cost, time.
            Int16 fileVer = reader.ReadInt16();
            expectedCost = reader.ReadDouble();
            expectedTime = reader.ReadDouble();
        }
        public override int Write(ProjectWriter writer)
        {
            // First Write BaseClass
            int pos = base.Write(writer);

            writer.Write(FILEVER);
            writer.Write(expectedCost);
            writer.Write(expectedTime);

            // Byte count is two doubles at 8 bytes each plus the 2-byte version, added to what the
            // base wrote.
            return 16 + 2 + pos;
        }

        public override bool Import(MlReader reader, string NodeName)
        {
            // The base class gets each node first, and only names it rejects are tried here.
            // Returning false tells the caller the node belongs to neither.
            if (!base.Import(reader, NodeName))
            {
                if (NodeName.Equals("Enclosure_ID"))
                {
                    ID = reader.ReadIntNodeValue(NodeName);
                }
                else if (NodeName.Equals("ExpectedCost"))
                {
                    // Goes through the property so a changed value sets UpdateRequired.
                    ExpectedCost = reader.ReadDoubleNodeValue(NodeName);
                }
                else if (NodeName.Equals("ExpectedTime"))
                {
                    ExpectedTime = reader.ReadDoubleNodeValue(NodeName);
                }
                else
                {
                    return false;
                }
            }
            return true;
        }
        public override void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("EnclosureInstructions");
            // Written before the base elements, under the Enclosure_ID name that Import reads into
            // ID.
            writer.WriteElementString("Enclosure_ID", id.ToString());
            base.WriteXml(writer);
            writer.WriteElementString("ExpectedCost", expectedCost.ToString());
            writer.WriteElementString("ExpectedTime", expectedTime.ToString());
            writer.WriteEndElement();
        }
    }
}
