/*
 * Holds three publishing settings (project name, publish directory and whether diagnostics are
 * included) and stores them two ways: as a versioned binary record through
 * ProjectReader/ProjectWriter, and as a WorkbenchPublishOptions XML element. The property setters
 * and SetValues route changes through SetField from UpdatableObject. Read and Import assign the
 * backing fields directly, bypassing SetField. Dispose clears the update-state handlers.
 */
using System;
using System.Xml;
using EVRALIX.Serialization;
using EVRALIX.Xml;

namespace EVRALIX.Project.Publishing
{
    /// <summary>
    /// Settings for publishing an authoring project to a Diagnostic Player Workbench.
    /// </summary>
    public class WorkbenchPublishOptions : UpdatableObject, IDSISerializer, IXmlReader, IDisposable
    {
        /// <summary>
        /// Written first by Write as a short; Read consumes it without checking the value.
        /// </summary>
        private static readonly short FILEVER = 100;

        private string projectName = string.Empty;
        private string publishDirectory = string.Empty;
        private bool includeDiagnostics = true;

        public string ProjectName { get => projectName; set => SetField(ref projectName, value); }

        public string PublishDirectory { get => publishDirectory; set => SetField(ref publishDirectory, value); }

        public bool IncludeDiagnostics { get => includeDiagnostics; set => SetField(ref includeDiagnostics, value); }

        public void Dispose() => ClearUpdateStateChanged();

        public void SetValues(string projectName, string publishDirectory, bool includeDiagnostics)
        {
            // SetValues maps null to an empty string, so callers can pass null for either string.
            ProjectName = projectName ?? string.Empty;
            PublishDirectory = publishDirectory ?? string.Empty;
            IncludeDiagnostics = includeDiagnostics;
        }

        public void Read(ProjectReader reader)
        {
            // Skips the version short; the fields must then be read in exactly the order Write
            // emits them.
            reader.ReadInt16();
            projectName = reader.ReadString();
            publishDirectory = reader.ReadString();
            includeDiagnostics = reader.ReadBoolean();
        }

        public int Write(ProjectWriter writer)
        {
            // The byte count starts at 2 for the Int16 version. Each WriteString call adds its own
            // returned size, and the bool adds 1; for example, strings reporting 5 and 9 bytes
            // give 2 + 5 + 9 + 1 = 17.
            int n = 2;
            writer.Write(FILEVER);
            n += writer.WriteString(projectName);
            n += writer.WriteString(publishDirectory);
            writer.Write(includeDiagnostics);
            n += 1;
            return n;
        }

        /// <summary>
        /// Called once per child node; returning false for any other name leaves that node to the
        /// caller.
        /// </summary>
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
            // The element names match those Import recognises, so a written element can be
            // imported again.
            writer.WriteElementString("IncludeDiagnostics", includeDiagnostics.ToString());
            writer.WriteEndElement();
        }
    }
}
