/*
 * Test instructions that list the IDs of their test setups and, in binary form, the setups
 * themselves. XML carries only the Setup_ID values, while the binary Read/Write pair stores a
 * version number followed by the ID list and the setup list.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using EVRALIX.Serialization;
using EVRALIX.Xml;

namespace EVRALIX.Project.Instructions
{
    public class TestInstructions : AbstractInstructions, IXmlReader
    {
        public override InstructionType InstructionType { get => InstructionType.Test; }

        public List<int> SetupIDs { get; private set; } = new List<int>();
        public List<TestSetup> TestSetups { get; private set; } = new List<TestSetup>();

        public override bool Import(MlReader reader, string NodeName)
        {
            if (!base.Import(reader, NodeName))
            {
                // Each Setup_ID node appends to SetupIDs, so repeated and duplicate IDs are all
                // kept in document order.
                if (NodeName.Equals("Test_ID"))
                    ID = reader.ReadIntNodeValue(NodeName);
                else if (NodeName.Equals("Setup_ID"))
                    SetupIDs.Add(reader.ReadIntNodeValue(NodeName));
                else
                    return false;
            }

            return true;
        }

        public override void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("TestInstructions");

            writer.WriteElementString("Test_ID", id.ToString());
            base.WriteXml(writer);

            // TestSetups is not exported here; only the IDs reach the XML.
            int count = SetupIDs.Count;
            for (int i = 0; i < count; i++)
            {
                writer.WriteElementString("Setup_ID", SetupIDs[i].ToString());
            }

            writer.WriteEndElement();
        }

        public override void Read(ProjectReader reader)
        {
            base.Read(reader);
            // The version is read and discarded. The ID list must be read before the setup list,
            // as Write emits them in that order.
            reader.ReadInt16();
            reader.ReadIntList(SetupIDs);
            reader.ReadList(TestSetups);
        }

        private static readonly short FILEVER = 100;
        public override int Write(ProjectWriter writer)
        {
            int count = base.Write(writer);
            writer.Write(FILEVER);
            count += writer.WriteIntList(SetupIDs);
            count += writer.WriteList(TestSetups);
            return 2 + count;
        }
    }
}
