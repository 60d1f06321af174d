/*
 * Holds the display options of a fault-group info design: six flags and two attribute strings.
 * Property setters set UpdateRequired only when the value actually changes, while Read and Import
 * assign the fields directly and leave it alone. Read and Write keep a versioned binary layout
 * after the base class data. Import and WriteXml map the same fields to named XML elements, and in
 * each pair the base class goes first.
 */
using System.Xml;
using EVRALIX.Serialization;
using EVRALIX.Xml;

namespace EVRALIX.Project.Info
{
    public class FaultGroupInfoDesign : InfoDesign
    {
        public override InfoType InfoType { get => InfoType.FaultGroups; }

        /// <summary>
        /// Starts true, as do displayRootFailures and displayRepairDetails. The other three flags
        /// start false and both strings start empty, and these are the values a new object keeps
        /// when older data omits a field.
        /// </summary>
        private bool displayContext = true;
        public bool DisplayContext
        {
            get { return displayContext; }
            set
            {
                // Assigning an equal value leaves UpdateRequired as it is; every property below
                // follows this pattern.
                if (displayContext != value)
                {
                    displayContext = value;
                    UpdateRequired = true;
                }
            }
        }

        private bool displayItemDescription;
        public bool DisplayItemDescription
        {
            get { return displayItemDescription; }
            set
            {
                if (displayItemDescription != value)
                {
                    displayItemDescription = value;
                    UpdateRequired = true;
                }
            }
        }

        private bool displayRootFailures = true;
        public bool DisplayRootFailures
        {
            get { return displayRootFailures; }
            set
            {
                if (displayRootFailures != value)
                {
                    displayRootFailures = value;
                    UpdateRequired = true;
                }
            }
        }

        private bool displayRepairDetails = true;
        public bool DisplayRepairDetails
        {
            get { return displayRepairDetails; }
            set
            {
                if (displayRepairDetails != value)
                {
                    displayRepairDetails = value;
                    UpdateRequired = true;
                }
            }
        }

        private bool displayItemDetails;
        public bool DisplayItemDetails
        {
            get { return displayItemDetails; }
            set
            {
                if (displayItemDetails != value)
                {
                    displayItemDetails = value;
                    UpdateRequired = true;
                }
            }
        }

        private bool displayRootFailureDetails;
        public bool DisplayRootFailureDetails
        {
            get { return displayRootFailureDetails; }
            set
            {
                if (displayRootFailureDetails != value)
                {
                    displayRootFailureDetails = value;
                    UpdateRequired = true;
                }
            }
        }

        private string itemAttribute = string.Empty;
        public string ItemAttribute
        {
            get { return itemAttribute; }
            set
            {
                if (itemAttribute != value)
                {
                    itemAttribute = value;
                    UpdateRequired = true;
                }
            }
        }

        private string failureAttribute = string.Empty;
        public string FailureAttribute
        {
            get { return failureAttribute; }
            set
            {
                if (failureAttribute != value)
                {
                    failureAttribute = value;
                    UpdateRequired = true;
                }
            }
        }

        public FaultGroupInfoDesign() { }
        public FaultGroupInfoDesign(bool setupEvents) : base(setupEvents) { }

        /// <summary>
        /// Fields must be read in exactly the order Write emits them: base data, version, five
        /// flags, two strings, then the description flag. Any shift misreads every later value.
        /// </summary>
        public override void Read(ProjectReader reader)
        {
            base.Read(reader);
            short fileVersion = reader.ReadInt16();

            displayContext = reader.ReadBoolean();
            displayRootFailures = reader.ReadBoolean();
            displayRepairDetails = reader.ReadBoolean();
            displayItemDetails = reader.ReadBoolean();
            displayRootFailureDetails = reader.ReadBoolean();

            itemAttribute = reader.ReadString();
            failureAttribute = reader.ReadString();

            // Data with a version below 101 has no description flag, so displayItemDescription
            // keeps its current value and the bytes that follow this record are not consumed.
            if (fileVersion >= 101)
                displayItemDescription = reader.ReadBoolean();
        }

        /// <summary>
        /// Written ahead of the fields; Read compares the stored number with 101 to decide whether
        /// the trailing flag is present.
        /// </summary>
        private static readonly short FILEVER = 101;
        public override int Write(ProjectWriter writer)
        {
            int count = base.Write(writer);

            writer.Write(FILEVER);
            writer.Write(displayContext);
            writer.Write(displayRootFailures);
            writer.Write(displayRepairDetails);
            writer.Write(displayItemDetails);
            writer.Write(displayRootFailureDetails);

            count += writer.WriteString(itemAttribute);
            count += writer.WriteString(failureAttribute);

            writer.Write(displayItemDescription);

            // Count of bytes written: 2 for the version and 6 one-byte flags, with the base and
            // string byte counts already in count. For example, a base of 10 bytes and two strings
            // of 5 bytes each give 2 + 6 + 20 = 28.
            return 2 + 6 + count;
        }

        /// <summary>Read node value from XML input and return the value.</summary>
        /// <param name="reader">XML Reader</param>
        /// <param name="NodeName">Name of XML node</param>
        public override bool Import(MlReader reader, string NodeName)
        {
            // The base class gets the node first; only names it does not handle reach the checks
            // here, which compare case-sensitively.
            if (!base.Import(reader, NodeName))
            {
                // A missing text value becomes an empty string, so the attribute fields stay
                // non-null. Any other name returns false, so the caller learns the node was not
                // consumed.
                if (NodeName.Equals("DisplayContext"))
                    displayContext = reader.ReadBooleanNodeValue(NodeName);
                else if (NodeName.Equals("DisplayItemDescription"))
                    displayItemDescription = reader.ReadBooleanNodeValue(NodeName);
                else if (NodeName.Equals("DisplayRootFailures"))
                    displayRootFailures = reader.ReadBooleanNodeValue(NodeName);
                else if (NodeName.Equals("DisplayRepairDetails"))
                    displayRepairDetails = reader.ReadBooleanNodeValue(NodeName);
                else if (NodeName.Equals("DisplayItemDetails"))
                    displayItemDetails = reader.ReadBooleanNodeValue(NodeName);
                else if (NodeName.Equals("DisplayRootFailureDetails"))
                    displayRootFailureDetails = reader.ReadBooleanNodeValue(NodeName);
                else if (NodeName.Equals("ItemAttribute"))
                    itemAttribute = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
                else if (NodeName.Equals("FailureAttribute"))
                    failureAttribute = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
                else
                    return false;
            }

            // True means either the base class or this class consumed the node.
            return true;
        }

        public override void WriteXml(XmlWriter writer)
        {
            // Base output goes inside this element, before this class's own fields.
            writer.WriteStartElement("FaultGroupInfoDesign");
            base.WriteXml(writer);

            // Element order here differs from the binary layout, which is harmless because Import
            // matches nodes by name, not position.
            writer.WriteElementString("DisplayContext", displayContext.ToString());
            writer.WriteElementString("DisplayItemDescription", displayItemDescription.ToString());
            writer.WriteElementString("DisplayRootFailures", displayRootFailures.ToString());
            writer.WriteElementString("DisplayRepairDetails", displayRepairDetails.ToString());
            writer.WriteElementString("DisplayItemDetails", displayItemDetails.ToString());
            writer.WriteElementString("DisplayRootFailureDetails", displayRootFailureDetails.ToString());
            writer.WriteElementString("ItemAttribute", itemAttribute);
            writer.WriteElementString("FailureAttribute", failureAttribute);

            writer.WriteEndElement();
        }
    }
}
