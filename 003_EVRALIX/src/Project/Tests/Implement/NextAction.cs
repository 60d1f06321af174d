using EVRALIX.Serialization;
using EVRALIX.Xml;
using System;

namespace EVRALIX.Project.Tests.Implement
{
    /// <summary>
    /// NextAction represents a reference type for an item to be carried out after the
    /// resultant process element completes execution and has resulted into a specified 
    /// outcome within a production test
    /// </summary>
    public class NextAction : IDSISerializer, IXmlReader, IXmlReaderScanAttributes
    {
        /// <summary>
        /// The type of element that the next_action refers to.  Defaults to Unspecified
        /// if the instance is created as a "default instance" before being filled.
        /// </summary>
        public NextActionType StepType { get; set; }
        /// <summary>
        /// The xml ID reference for the type of step that was
        /// referred to.
        /// </summary>
        public string StepID { get; set; } = string.Empty;

        /// <summary>
        /// StepType starts at the enum's zero value until attributes or Read fill it.
        /// </summary>
        public NextAction()
        {
        }
        #region --- Implementation of IXmlReaderScanAttributes ---
        /// <summary>
        /// A method to scan for the next_action attributes found within the xml element
        /// which was in the the base test_sequence_graph element for this action.
        /// </summary>
        /// <param name="name">the attribute string name, either step_type or step_id</param>
        /// <param name="value">the associated value for the attribute</param>
        public void ScanAttributes(string name, string value)
        {
            // Attribute names are matched case-sensitively. Any other attribute is ignored.
            if (name.Equals("step_type"))
                StepType = NextActionTypeClass.Parse(value);
            else if (name.Equals("step_id"))
                StepID = value;
        }
        #endregion
        #region --- implementation of IXmlReader ---
        /// <summary>
        /// Nothing to do here at this time since there aren't any subelements of this element
        /// </summary>
        /// <param name="reader">the xml reader used to parse the document</param>
        /// <param name="NodeName">the node name that this element's reference will be found under</param>
        /// <returns></returns>
        public bool Import(MlReader reader, string NodeName)
        {
            // Returning true claims every child node, so none is reported as unhandled.
            return true; // we have nothing to do here
        }

        /// <summary>
        /// Writes the step_type and step_id attributes that ScanAttributes reads.
        /// </summary>
        public void WriteXml(System.Xml.XmlWriter writer, string NodeName)
        {
            writer.WriteStartElement(NodeName);
            writer.WriteAttributeString("step_type", StepType.ToXmlString());
            writer.WriteAttributeString("step_id", StepID);
            writer.WriteEndElement();
        }
        #endregion

        private static readonly Int16 FILEVER = 100;

        public void Read(ProjectReader reader)
        {
            short ver = reader.ReadInt16(); // ignore for backwards compatibility
            // A single byte, so NextActionType values must fit in 0 to 255 to round-trip.
            StepType = (NextActionType)reader.ReadByte();
            StepID = reader.ReadString();
        }

        public Int32 Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            writer.Write((Byte)StepType);
            // 3 is the 2-byte version plus the 1-byte StepType.
            return (writer.WriteString(StepID) + 3);
        }
    }
}
