/*
 * Records one version entry of a design: when it was made, a revision label, the data formats and
 * tools involved, a purpose and a history. The four-argument constructor fills the format and tool
 * lists from the design. XML import fills the same lists by appending one element at a time, and
 * WriteXml emits them in the same order. Importing into an object built with that constructor
 * therefore adds to the entries it already has.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using DesignViewer.HelpResources;
using EVRALIX.Project;
using EVRALIX.Project.Types;
using EVRALIX.Xml;

namespace DesignViewer.Commenting
{
    public class eXpressCommentsVersion : IXmlReader
    {
        public ProjectData Design { get; set; }

        public DateTime Date { get; set; } = DateTime.Now;

        public string Revision { get; set; } = string.Empty;

        public List<DataFormat> DataFormats { get; set; } = new List<DataFormat>();

        public List<Tool> Tools { get; set; } = new List<Tool>();

        public string Purpose { get; set; } = string.Empty;

        public string History { get; set; } = string.Empty;

        public eXpressCommentsVersion() { }

        public eXpressCommentsVersion(ProjectData design, string revision, string purpose, string history)
        {
            Design = design;
            Revision = revision;
            // With a null design, every part falls back to an empty string, giving
            // DataFormat("DiagML", "", "").
            DataFormats.Add(new DataFormat("DiagML", design?.DiagML_Version ?? string.Empty, design?.Version?.ExportTool?.Name ?? string.Empty));
            // The ProjectData format version is fixed at "1.0". Only the tool name comes from the
            // design.
            DataFormats.Add(new DataFormat("ProjectData", "1.0", design?.Version?.PublishTool?.Name ?? string.Empty));
            Tools.Add(new Tool(design?.Version?.ExportTool?.Name ?? string.Empty, design?.Version?.ExportTool?.Version ?? string.Empty));
            Tools.Add(new Tool(design?.Version?.PublishTool?.Name ?? string.Empty, design?.Version?.PublishTool?.Version ?? string.Empty));
            // The third tool entry always describes this viewer, using its own assembly version.
            Tools.Add(new Tool("eXpress Design Viewer", AboutDesignViewer.AssemblyVersion));
            Purpose = purpose;
            History = history;
        }

        /// <summary>
        /// Date is read back in the sortable form it is written in; a value that cannot be read
        /// leaves Date at its construction-time value.
        /// </summary>
        bool IXmlReader.Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("Date"))
            {
                DateTime date;
                // The "s" pattern is the invariant sortable form with no time-zone offset, so the
                // parsed value carries no zone information.
                if (DateTime.TryParseExact(reader.ReadTextNodeValue(NodeName), "s", CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                    Date = date;
            }
            else if (NodeName.Equals("Revision"))
                Revision = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals("DataFormat"))
            {
                // Each DataFormat element adds one list entry. A null result is skipped rather
                // than stored.
                var dataFormat = reader.ReadClassData<DataFormat>(NodeName);
                if (dataFormat != null)
                    DataFormats.Add(dataFormat);
            }
            else if (NodeName.Equals("Tool"))
            {
                var tool = reader.ReadClassData<Tool>(NodeName);
                if (tool != null)
                    Tools.Add(tool);
            }
            else if (NodeName.Equals("Purpose"))
                Purpose = reader.ReadTextNodeValueWithWhiteSpace(NodeName) ?? string.Empty;
            else if (NodeName.Equals("History"))
                History = reader.ReadTextNodeValueWithWhiteSpace(NodeName) ?? string.Empty;

            else
                return false;

            return true;
        }

        public void WriteXml(System.Xml.XmlWriter writer, string localName)
        {
            writer.WriteStartElement(localName);

            // Date is always written, even when it was never set. The "s" format keeps whole
            // seconds only, so a write followed by a read drops any fraction of a second.
            writer.WriteElementString("Date", string.Format("{0:s}", Date));

            if (!string.IsNullOrWhiteSpace(Revision))
                writer.WriteElementString("Revision", Revision);

            // Each list item becomes its own repeated element, matching the one-element-at-a-time
            // appends in Import.
            foreach (var item in DataFormats)
                item.WriteXml(writer, "DataFormat");

            foreach (var item in Tools)
                item.WriteXml(writer, "Tool");

            // As with Revision, blank text is left out and reads back as an empty string.
            if (!string.IsNullOrWhiteSpace(Purpose))
                writer.WriteElementString("Purpose", Purpose);

            if (!string.IsNullOrWhiteSpace(History))
                writer.WriteElementString("History", History);

            writer.WriteEndElement();
        }
    }
}
