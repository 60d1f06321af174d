/*
 * Holds a prompt shown by a test action: an ID, an image file and the prompt text. In XML the ID
 * and image are attributes of "Prompt_Details" and the text is a "Prompt" child. The binary stream
 * stores the version and then the three strings, and Read consumes them in that order.
 */
using System;
using System.Xml;
using EVRALIX.Serialization;
using EVRALIX.Xml;

namespace EVRALIX.Project.Tests.Implement.Details
{
    /// <summary>
    /// Container for Prompt Details. 
    /// </summary>
    public class PromptDetails : ActionDetails
    {
        static readonly short FILEVER = 100;
        public string PromptID { get; set; } = string.Empty;
        public string ImageFile { get; set; } = string.Empty;
        public string Prompt { get; set; } = string.Empty;

        public PromptDetails()
        {
        }

        /// <summary>
        /// Unknown attribute names are ignored, and any value is taken as given.
        /// </summary>
        public override void ScanAttributes(string name, string value)
        {
            if (name.Equals("prompt_id"))
            {
                this.PromptID = value;
            }
            else if (name.Equals("image_file"))
            {
                this.ImageFile = value;
            }
        }

        /// <summary>
        /// Only the Prompt child is recognised, and missing text becomes an empty string.
        /// </summary>
        public override bool Import(EVRALIX.Xml.MlReader reader, string NodeName)
        {
            if (NodeName.Equals("Prompt"))
            {
                this.Prompt = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else
            {
                return false;
            }
            return true;
        }

        public override void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("Prompt_Details");
            writer.WriteAttributeString("prompt_id", PromptID);
            writer.WriteAttributeString("image_file", ImageFile);
            writer.WriteElementString("Prompt", Prompt);
            writer.WriteEndElement();
        }

        public override void Read(ProjectReader reader)
        {
            reader.ReadInt16();
            this.PromptID = reader.ReadString();
            this.ImageFile = reader.ReadString();
            this.Prompt = reader.ReadString();
        }

        public override int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            int l_nb = writer.WriteString(this.PromptID);
            l_nb += writer.WriteString(this.ImageFile);
            l_nb += writer.WriteString(this.Prompt);
            // The 2 adds the two-byte version to the byte counts reported for the three strings.
            return l_nb + 2;
        }
    }
}
