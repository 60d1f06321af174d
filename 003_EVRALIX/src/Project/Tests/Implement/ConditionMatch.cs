/*
 * Links a test to a condition by integer ID, together with the condition's role. InitializeReader
 * takes the role from the type attribute while the reader is on the element, and Import takes the
 * ID from the Condition_ID child. Read and Write keep the same pair in the binary format.
 */
using System;
using System.Xml;

using EVRALIX.Xml;
using EVRALIX.Serialization;
using EVRALIX.Enums;
using System.Security.Cryptography.X509Certificates;
using static EVRALIX.Project.Tests.Implement.Implementation;

namespace EVRALIX.Project.Tests.Implement
{
    public class ConditionMatch : IXmlReader, IXmlReaderPreProcess, IDSISerializer
    {
        private static readonly Int16 FILEVER = 100;
        public Int32 ConditionID { get; set; }
        public ConditionType ConditionType { get; set; }
        public ConditionMatch()
        {
            // -1 marks a match with no condition assigned yet.
            ConditionID = -1;
            ConditionType = ConditionType.Precondition;
        }

        public ConditionMatch(ConditionType conditionType, Int32 conditionID)
        {
            this.ConditionType = conditionType;
            ConditionID = conditionID;
        }

        #region XML Support

        public void InitializeReader(MlReader reader)
        {
            if (reader.Reader.HasAttributes)
            {
                // Only an attribute named type with a recognised value changes ConditionType; all
                // others are skipped and leave it as it was.
                while (reader.Reader.MoveToNextAttribute()) // Read the attributes.
                {
                    if (reader.Reader.Name.Equals("type") && ConditionTypeClass.TryParseString(reader.Reader.Value, out ConditionType ct))
                    {
                        ConditionType = ct;
                    }
                }
                // Returns the reader from the attributes to the element so its content can be read
                // next.
                reader.Reader.MoveToElement();
            }

        }
        public Boolean Import(MlReader reader, String NodeName)
        {
            if (NodeName.Equals("Condition_ID"))
            {
                String sv = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
                // The ID text is mapped to an integer through the main loader's sorted condition
                // list, adding it if new; with no main loader the ID is 0.
                this.ConditionID = ProjectLoader.MainLoader?.SortedConditionIDs.FindorAddID(sv) ?? 0;
            }
            else
            {
                return false;
            }
            return true;
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("Condition_ID");
            writer.WriteAttributeString("type", ConditionType.ToXmlString());
            writer.WriteValue(this.ConditionID);
            writer.WriteEndElement();
        }
        #endregion EVRALIX_Xml

        #region EVRALIX_Serializer

        public void Read(ProjectReader reader)
        {
            Int16 ver = reader.ReadInt16();

            this.ConditionID = reader.ReadInt32();

            this.ConditionType = (ConditionType)reader.ReadByte();
        }

        public Int32 Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            writer.Write(this.ConditionID);
            writer.Write((byte)this.ConditionType);
            // 7 bytes: the version (2), the Int32 ID (4) and the type byte (1).
            return 7;
        }
        #endregion
    }
}
