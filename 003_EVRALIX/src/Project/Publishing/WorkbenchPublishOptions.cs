using System;
using System.Xml;
using EVRALIX.Serialization;
using EVRALIX.Xml;

namespace EVRALIX.Project.Publishing
{
    /// <summary>
    /// Settings for publishing an authoring project to a Diagnostic Player Workbench.
    /// </summary>
    public class WorkbenchPublishOptions : IDSISerializer, IXmlReader, IDisposable
    {
        private static readonly short FILEVER = 100;

        private string projectName = string.Empty;
        private string publishDirectory = string.Empty;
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

        public string PublishDirectory
        {
            get => publishDirectory;
            set
            {
                if (publishDirectory != value)
                {
                    publishDirectory = value;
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

        public void SetValues(string projectName, string publishDirectory, bool includeDiagnostics)
        {
            ProjectName = projectName ?? string.Empty;
            PublishDirectory = publishDirectory ?? string.Empty;
            IncludeDiagnostics = includeDiagnostics;
        }

        public void Read(ProjectReader reader)
        {
            reader.ReadInt16();
            projectName = reader.ReadString();
            publishDirectory = reader.ReadString();
            includeDiagnostics = reader.ReadBoolean();
        }

        public int Write(ProjectWriter writer)
        {
            int n = 2;
            writer.Write(FILEVER);
            n += writer.WriteString(projectName);
            n += writer.WriteString(publishDirectory);
            writer.Write(includeDiagnostics);
            n += 1;
            return n;
        }

        bool IXmlReader.Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("ProjectName")) projectName = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals("PublishDirectory")) publishDirectory = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals("IncludeDiagnostics")) includeDiagnostics = reader.ReadBooleanNodeValue(NodeName);
            else return false;
            return true;
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("WorkbenchPublishOptions");
            writer.WriteElementString("ProjectName", projectName);
            writer.WriteElementString("PublishDirectory", publishDirectory);
            writer.WriteElementString("IncludeDiagnostics", includeDiagnostics.ToString());
            writer.WriteEndElement();
        }
    }
}
