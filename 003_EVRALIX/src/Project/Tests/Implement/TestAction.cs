/*
 * Holds one test action (IDs, label, description, app-specific text, a type and a type-specific
 * details object) and converts it to and from the binary project format and XML. In the binary
 * form the ActionType byte decides which ActionDetails subclass Read constructs, so Write stores
 * the type before the details. In XML the type is a text element parsed through
 * TestActionTypeClass, and the details come from a separate element whose name selects the
 * subclass. AppSpecific is carried only in XML; Read and Write neither read nor write it.
 */
using EVRALIX.Project.Tests.Implement.Details;
using EVRALIX.Serialization;
using EVRALIX.Xml;
using System.Xml;

namespace EVRALIX.Project.Tests.Implement
{
    public class TestAction : IDSISerializer, IXmlReader
    {
        //file format
        private static readonly short FILEVER = 100;

        public int ID { get; set; }

        public string Action_ID { get; set; } = string.Empty;
        public string Action_Ext_ID { get; set; } = string.Empty;
        public string Label {get;set;} = string.Empty;
        public string Description {get;set;} = string.Empty;
        public string AppSpecific {get; set;} = string.Empty;
        public TestActionType ActionType {get;set;}
        /// <summary>
        /// Null until a details element or a type that reads details is seen; WriteXml skips it
        /// when null.
        /// </summary>
        public ActionDetails? Details {get;set;}

        public TestAction()
        {
        }

        //
        //  Reads Data from file
        //
        public void Read(ProjectReader reader)
        {
            short ver = reader.ReadInt16();
            ID = reader.ReadInt32();
            Action_ID = reader.ReadString();
            Action_Ext_ID = reader.ReadString();
            Label = reader.ReadString();
            Description = reader.ReadString();
            // The byte is cast without validation; a value matching no case leaves Details
            // unchanged.
            ActionType = (TestActionType)reader.ReadByte();
            switch (ActionType)
            {
                case TestActionType.Message:
                    Details = reader.ReadObject<MessageDetails>();
                    break;
                case TestActionType.Prompt:
                    Details = reader.ReadObject<PromptDetails>();
                    break;
                case TestActionType.Delay:
                    Details = reader.ReadObject<DelayDetails>();
                    break;
                case TestActionType.Timer:
                    Details = reader.ReadObject<TimerDetails>();
                    break;
                case TestActionType.Custom:
                    Details = reader.ReadObject<CustomDetails>();
                    break;
            }

        }

        //
        //  Writes to file
        //
        public int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            writer.Write(ID);
            // byteCount sums the four string sizes; the version, ID and type byte are added at the
            // end.
            int byteCount = writer.WriteString(Action_ID) + writer.WriteString(Action_Ext_ID) + writer.WriteString(Label) + writer.WriteString(Description);
            writer.Write((byte)ActionType);
            // Details are written only for the types that Read reads details for.
            if (ActionType == TestActionType.Message || ActionType == TestActionType.Prompt || ActionType == TestActionType.Delay
                || ActionType == TestActionType.Timer || ActionType == TestActionType.Custom)
                byteCount += writer.WriteObject(Details);
            
            // 7 is the 2-byte version, the 4-byte ID and the 1-byte type.
            return byteCount + 7;
        }

        bool IXmlReader.Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("Action_ID"))
            {
                Action_ID = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
                // FindorAddID registers this action under its string ID in the loader's action
                // table; without a loader the ID is 0.
                ID = ProjectLoader.MainLoader?.SortedActionIDs.FindorAddID(Action_ID, this) ?? 0;
            }
            else if (NodeName.Equals("Action_Ext_ID"))
                Action_Ext_ID = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals("Label"))
                Label = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals("Description"))
                Description = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals("Type"))
            {
                    // Text that does not parse leaves ActionType at its previous value.
                    if (TestActionTypeClass.TryParseString(reader.ReadTextNodeValue(NodeName) ?? string.Empty, out TestActionType type))
                    {
                        ActionType = type;
                    }
            }
            else if (NodeName.Equals("AppSpecific"))
                AppSpecific = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals("Message_Details"))
                Details = reader.ReadClassData<MessageDetails>(NodeName);
            else if (NodeName.Equals("Prompt_Details"))
                Details = reader.ReadClassData<PromptDetails>(NodeName);
            else if (NodeName.Equals("Delay_Details"))
                Details = reader.ReadClassData<DelayDetails>(NodeName);
            else if (NodeName.Equals("Timer_Details"))
                Details = reader.ReadClassData<TimerDetails>(NodeName);
            else if (NodeName.Equals("Custom_Details"))
                Details = reader.ReadClassData<CustomDetails>(NodeName);
            else
                return false;

            // Each details element replaces Details with a new object of its own subclass; Type
            // and Details are set from separate elements, in the order they appear.
            return true;
        }

        public void WriteXml(System.Xml.XmlWriter writer)
        {
            writer.WriteStartElement("Action");
            writer.WriteElementString("Action_ID", Action_ID);
            writer.WriteElementString("Action_Ext_ID", Action_Ext_ID);
            writer.WriteElementString("Label", Label);
            writer.WriteElementString("Description", Description);
            // Writes the type's XML string, which TryParseString maps back to the member on
            // import.
            writer.WriteElementString("Type", ActionType.ToXmlString());
            writer.WriteElementString("AppSpecific", AppSpecific);
            // Details writes its own element, whose name Import uses to choose the subclass.
            Details?.WriteXml(writer);
            writer.WriteEndElement();
        }
    }
}
