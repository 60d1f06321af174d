/*
 * Holds the name and version of the program that produced a comment, read from and written as the
 * tool_name and tool_version attributes of a Tool element.
 */
using EVRALIX.Xml;
using System.Xml;

namespace DesignViewer.Commenting
{
    public class CommentTool : IXmlReaderPreProcess
    {
        /// <summary>
        /// The name of the program that created the comment
        /// </summary>
        public string ToolName
        { 
            get;
            set;
        } = "";

        /// <summary>
        /// The version of the program that created the comment
        /// </summary>
        public string ToolVersion
        { 
            get;
            set;
        } = "";

        public CommentTool() { }
        public CommentTool(string toolName, string toolVersion)
        {
            ToolName = toolName;
            ToolVersion = toolVersion;
        }

        /// <summary>
        /// Unknown attributes are skipped, and a missing attribute keeps the current value.
        /// MoveToElement puts the reader back on the element afterwards.
        /// </summary>
        public void InitializeReader(MlReader reader)
        {
            if (reader.Reader.HasAttributes)
            {
                while (reader.Reader.MoveToNextAttribute())
                {
                    string attributeName = reader.Reader.Name;
                    if (attributeName.Equals("tool_name"))
                    {
                        ToolName = reader.Reader.Value;
                    }
                    else if (attributeName.Equals("tool_version"))
                    {
                        ToolVersion = reader.Reader.Value;
                    }
                }
                reader.Reader.MoveToElement();
            }
        }

        /// <summary>
        /// All data comes from attributes, so this only consumes the end tag and returns true.
        /// XmlReader.ReadEndElement throws unless the current node is an end tag.
        /// </summary>
        public bool Import(MlReader reader, string NodeName)
        {
            reader.Reader.ReadEndElement();
            return true;
        }

        /// <summary>
        /// Blank values are left out, so a tool with neither value writes an empty Tool element.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("Tool");
            if (!string.IsNullOrWhiteSpace(ToolName))
                writer.WriteAttributeString("tool_name", ToolName);
            if (!string.IsNullOrWhiteSpace(ToolVersion))
                writer.WriteAttributeString("tool_version", ToolVersion);

            writer.WriteEndElement();
        }
    }
}
