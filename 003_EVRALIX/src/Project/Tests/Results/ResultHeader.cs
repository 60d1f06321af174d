using System.Xml;
using EVRALIX.Xml;

namespace EVRALIX.Project.Tests.Results
{
    /// <summary>
    /// A named value from the header of a test results file, such as the station or operator.
    /// </summary>
    public class ResultHeader : IXmlReader
    {
        public string Name { get; set; } = string.Empty;
        public string Value { get; set; } = string.Empty;

        public bool Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("Name"))
                Name = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals("Value"))
                Value = reader.ReadTextNodeValueWithWhiteSpace(NodeName) ?? string.Empty;
            else
                return false;
            return true;
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("Header");
            writer.WriteElementString("Name", Name);
            writer.WriteElementString("Value", Value);
            writer.WriteEndElement();
        }
    }
}
