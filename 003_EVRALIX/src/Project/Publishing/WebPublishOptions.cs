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
    public class WebPublishOptions : IXmlReader, IDisposable
    {
        private string publishLoc = string.Empty;
        private string projectName = string.Empty;
        private string dataFilename = string.Empty;
        private string htmlFilename = string.Empty;
        private bool includeDiagnostics = true;
        private bool updateRequired;

        public event EventHandler UpdateStateChanged;

        public bool UpdateRequired
        {
            get => updateRequired;
            set
            {
                if (updateRequired != value)
                {
                    updateRequired = value;
                    UpdateStateChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Clears the flag without raising UpdateStateChanged.
        /// </summary>
        public void ResetUpdateRequired()
        {
            updateRequired = false;
        }

        public void Dispose()
        {
            UpdateStateChanged = null;
        }

        public string PublishLoc
        {
            get => publishLoc;
            set
            {
                if (publishLoc != value)
                {
                    publishLoc = value;
                    UpdateRequired = true;
                }
            }
        }

        public string ProjectName
        {
            get => projectName;
            set
            {
                if (projectName != value)
                {
                    projectName = value;
                    UpdateRequired = true;
                }
            }
        }

        public string DataFilename
        {
            get => dataFilename;
            set
            {
                if (dataFilename != value)
                {
                    dataFilename = value;
                    UpdateRequired = true;
                }
            }
        }

        public string HtmlFilename
        {
            get => htmlFilename;
            set
            {
                if (htmlFilename != value)
                {
                    htmlFilename = value;
                    UpdateRequired = true;
                }
            }
        }

        public bool IncludeDiagnostics
        {
            get => includeDiagnostics;
            set
            {
                if (includeDiagnostics != value)
                {
                    includeDiagnostics = value;
                    UpdateRequired = true;
                }
            }
        }

        bool IXmlReader.Import(MlReader reader, string NodeName)
        {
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
            writer.WriteElementString("IncludeDiagnostics", includeDiagnostics.ToString());
            writer.WriteEndElement();
        }
    }
}
