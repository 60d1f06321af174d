/*
 * Holds the web publishing settings with change tracking and persists them only as Xml, under a
 * WebPublishOptions element. Setters go through SetField, while Import assigns the fields directly
 * so reading a file bypasses the setters. WriteXml writes every field, and Import maps each
 * element back by its name.
 */
using System;
using System.Xml;
using EVRALIX.Serialization;
using EVRALIX.Xml;

namespace EVRALIX.Project.Publishing
{
    /// <summary>
    /// Where and under which names a diagnostic is published for the web, and whether its
    /// diagnostics (maintenance procedures and strategies) go with it.
    /// </summary>
    public class WebPublishOptions : UpdatableObject, IXmlReader, IDisposable
    {
        /// <summary>
        /// Saved under the element name PublishLocation, not the field name.
        /// </summary>
        private string publishLoc = string.Empty;
        private string projectName = string.Empty;
        private string dataFilename = string.Empty;
        private string htmlFilename = string.Empty;
        /// <summary>
        /// Stays true when the Xml has no IncludeDiagnostics element.
        /// </summary>
        private bool includeDiagnostics = true;

        public string PublishLoc { get => publishLoc; set => SetField(ref publishLoc, value); }

        public string ProjectName { get => projectName; set => SetField(ref projectName, value); }

        public string DataFilename { get => dataFilename; set => SetField(ref dataFilename, value); }

        public string HtmlFilename { get => htmlFilename; set => SetField(ref htmlFilename, value); }

        public bool IncludeDiagnostics { get => includeDiagnostics; set => SetField(ref includeDiagnostics, value); }

        public void Dispose() => ClearUpdateStateChanged();

        bool IXmlReader.Import(MlReader reader, string NodeName)
        {
            // Unknown nodes return false for the caller; absent elements keep their empty
            // defaults.
            if (NodeName.Equals("PublishLocation")) publishLoc = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals("ProjectName")) projectName = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals("DataFilename")) dataFilename = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals("HtmlFilename")) htmlFilename = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals("IncludeDiagnostics")) includeDiagnostics = reader.ReadBooleanNodeValue(NodeName);
            else return false;
            return true;
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("WebPublishOptions");
            writer.WriteElementString("PublishLocation", publishLoc);
            writer.WriteElementString("ProjectName", projectName);
            writer.WriteElementString("DataFilename", dataFilename);
            writer.WriteElementString("HtmlFilename", htmlFilename);
            // Written as True or False by bool.ToString.
            writer.WriteElementString("IncludeDiagnostics", includeDiagnostics.ToString());
            writer.WriteEndElement();
        }
    }
}
