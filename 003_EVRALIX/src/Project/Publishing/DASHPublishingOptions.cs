/*
 * Holds the DASH publishing settings with change tracking, stored either in the binary project
 * file through Read and Write or as Xml through Import and WriteXml. Property setters go through
 * SetField, while both readers assign the fields directly, so loading bypasses the setters. The
 * binary layout is a version, three strings in fixed order, then a bool, and Read must consume
 * exactly what Write produces.
 */
using System;
using System.Xml;
using EVRALIX.Serialization;
using EVRALIX.Xml;

namespace EVRALIX.Project.Publishing
{
    /// <summary>
    /// Settings for publishing an authoring project in DASH form.
    /// </summary>
    public class DASHPublishingOptions : UpdatableObject, IDSISerializer, IXmlReader, IDisposable
    {
        /// <summary>
        /// Written first by Write; Read reads this 16-bit value and discards it.
        /// </summary>
        private static readonly short FILEVER = 100;

        private string projectName = string.Empty;
        private string publishDirectory = string.Empty;
        private string version = string.Empty;
        /// <summary>
        /// Diagnostics are included unless a file or a caller turns them off.
        /// </summary>
        private bool includeDiagnostics = true;

        public string ProjectName { get => projectName; set => SetField(ref projectName, value); }

        public string PublishDirectory { get => publishDirectory; set => SetField(ref publishDirectory, value); }

        public string Version { get => version; set => SetField(ref version, value); }

        public bool IncludeDiagnostics { get => includeDiagnostics; set => SetField(ref includeDiagnostics, value); }

        public void Dispose() => ClearUpdateStateChanged();

        public void SetValues(string projectName, string publishDirectory, string version, bool includeDiagnostics)
        {
            // Null arguments become empty strings; each assignment goes through its property
            // setter and SetField, unlike Read and Import.
            ProjectName = projectName ?? string.Empty;
            PublishDirectory = publishDirectory ?? string.Empty;
            Version = version ?? string.Empty;
            IncludeDiagnostics = includeDiagnostics;
        }

        public void Read(ProjectReader reader)
        {
            // Order must match Write: version, project name, directory, version text, then the
            // bool.
            reader.ReadInt16();
            projectName = reader.ReadString();
            publishDirectory = reader.ReadString();
            version = reader.ReadString();
            includeDiagnostics = reader.ReadBoolean();
        }

        public int Write(ProjectWriter writer)
        {
            // Starts at 2 for the 16-bit version; each string adds the size WriteString reports
            // and the bool adds 1.
            int n = 2;
            writer.Write(FILEVER);
            n += writer.WriteString(projectName);
            n += writer.WriteString(publishDirectory);
            n += writer.WriteString(version);
            writer.Write(includeDiagnostics);
            n += 1;
            return n;
        }

        bool IXmlReader.Import(MlReader reader, string NodeName)
        {
            // Unknown nodes return false so the caller can handle them; missing elements leave the
            // field defaults in place.
            if (NodeName.Equals("ProjectName")) projectName = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals("PublishDirectory")) publishDirectory = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals("Version")) version = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals("IncludeDiagnostics")) includeDiagnostics = reader.ReadBooleanNodeValue(NodeName);
            else return false;
            return true;
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("DASHPublishOptions");
            writer.WriteElementString("ProjectName", projectName);
            writer.WriteElementString("PublishDirectory", publishDirectory);
            writer.WriteElementString("Version", version);
            // bool.ToString writes True or False.
            writer.WriteElementString("IncludeDiagnostics", includeDiagnostics.ToString());
            writer.WriteEndElement();
        }
    }
}
