/*
 * Records one project file and its publishing action with change tracking, and reads and writes
 * itself as a FileProperty Xml element. Import sets the fields directly, so loading leaves the
 * entry unchanged.
 */
using System;
using System.Xml;
using EVRALIX.Xml;

namespace EVRALIX.Project.Publishing
{
    /// <summary>
    /// A file of the project and whether publishing takes it along.
    /// </summary>
    public class FileProperty : UpdatableObject, IXmlReader, IDisposable
    {
        private string filename = string.Empty;
        private PublishingAction action = PublishingAction.Include;

        public string Filename
        {
            get => filename;
            set
            {
                // Null is stored as an empty string.
                if (filename != value)
                {
                    filename = value ?? string.Empty;
                    UpdateRequired = true;
                }
            }
        }

        public PublishingAction Action { get => action; set => SetField(ref action, value); }

        public void Dispose() => ClearUpdateStateChanged();

        /// <summary>
        /// Moves the file name to the new root, as ProjectItem.RenameRoot does for its paths.
        /// </summary>
        public void RenameRoot(string srcPath, string newPath)
        {
            // Every occurrence of srcPath is replaced: with srcPath C:\old and newPath D:\new,
            // C:\old\a.png becomes D:\new\a.png; the setter marks the entry changed only if the
            // text differs, and an empty srcPath makes string.Replace throw.
            Filename = filename.Replace(srcPath, newPath);
        }

        bool IXmlReader.Import(MlReader reader, string NodeName)
        {
            // Action text that names no PublishingAction gives Include; WriteXml writes the member
            // name, which this parse reads back.
            if (NodeName.Equals("Filename")) filename = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals("Action")) action = Enum.TryParse(reader.ReadTextNodeValue(NodeName), out PublishingAction value) ? value : PublishingAction.Include;
            else return false;
            return true;
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("FileProperty");
            writer.WriteElementString("Filename", filename);
            writer.WriteElementString("Action", action.ToString());
            writer.WriteEndElement();
        }
    }
}
