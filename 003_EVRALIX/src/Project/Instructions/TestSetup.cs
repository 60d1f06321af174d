/*
 * A test setup with an expected cost and time, stored in binary after the base data behind a
 * version number and exchanged in XML under the TestSetup element, with TestSetup_ID standing for
 * the inherited ID. Setters flag UpdateRequired only on change, while Read assigns the fields
 * directly and leaves the flag alone.
 */
using System;
using System.Linq;
using System.Xml;
using EVRALIX.Serialization;
using EVRALIX.Xml;

namespace EVRALIX.Project.Instructions
{
    public class TestSetup : AbstractInstructions, IXmlReader
    {
        public override InstructionType InstructionType { get => InstructionType.TestSetup; }

        private double expectedCost;
        public double ExpectedCost
        {
            get => expectedCost;
            set
            {
                if (expectedCost != value)
                {
                    expectedCost = value;
                    UpdateRequired = true;
                }
            }
        }

        private double expectedTime;
        public double ExpectedTime
        {
            get => expectedTime;
            set
            {
                if (expectedTime != value)
                {
                    expectedTime = value;
                    UpdateRequired = true;
                }
            }
        }

        public override void Read(ProjectReader reader)
        {
            base.Read(reader);
            // The version number is discarded, so only the one layout Write produces is
            // understood; the two doubles follow in the same order.
            reader.ReadInt16();
            expectedCost = reader.ReadDouble();
            expectedTime = reader.ReadDouble();
        }

        private static readonly short FILEVER = 100;
        public override int Write(ProjectWriter writer)
        {
            int count = base.Write(writer);
            writer.Write(FILEVER);
            writer.Write(expectedCost);
            writer.Write(expectedTime);

            // 2 bytes for the version plus two 8-byte doubles, 16, on top of the base count.
            return 2 + 16 + count;
        }

        /// <summary>Read node value from XML input and return the value.</summary>
        /// <param name="reader">XML Reader</param>
        /// <param name="NodeName">Name of XML node</param>
        public override bool Import(MlReader reader, string NodeName)
        {
            // Base class names are tried first; the setters used below set UpdateRequired when an
            // imported value differs.
            if (!base.Import(reader, NodeName))
            {
                if (NodeName.Equals("TestSetup_ID"))
                    ID = reader.ReadIntNodeValue(NodeName);
                else if (NodeName.Equals("ExpectedCost"))
                    ExpectedCost = reader.ReadDoubleNodeValue(NodeName);
                else if (NodeName.Equals("ExpectedTime"))
                    ExpectedTime = reader.ReadDoubleNodeValue(NodeName);
                else
                    return false;
            }

            return true;
        }

        public override void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("TestSetup");

            // The ID element precedes the base output, and ToString on the doubles below follows
            // the current culture.
            writer.WriteElementString("TestSetup_ID", id.ToString());
            base.WriteXml(writer);

            writer.WriteElementString("ExpectedCost", expectedCost.ToString());
            writer.WriteElementString("ExpectedTime", expectedTime.ToString());

            writer.WriteEndElement();
        }
    }
}
