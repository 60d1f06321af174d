using System.Collections.Generic;
using System.Xml;
using EVRALIX.Xml;
using SkiaSharp;

namespace EVRALIX.Project.Overlays
{
    /// <summary>
    /// One placement of a popup message on an overlay: where it stands, in page units, and the
    /// leader lines drawn from it.
    /// </summary>
    public class OverlayMessageReferenceInstance : IXmlReader
    {
        public SKPoint Location { get; set; }

        /// <summary>
        /// The offset, in screen units, of a drag in progress; not saved.
        /// </summary>
        public SKPoint Drag { get; set; }

        public bool IsSelected { get; set; }

        public List<LeaderLine> LeaderLines { get; } = new List<LeaderLine>();

        bool IXmlReader.Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("Location"))
                Location = reader.ReadAttributePointFValue(NodeName);
            else if (NodeName.Equals("LeaderLine"))
                LeaderLines.Add(reader.ReadClassData<LeaderLine>(NodeName));
            else
                return false;
            return true;
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("Instance");
            writer.WriteAttributePointFValue("Location", Location);
            foreach (LeaderLine line in LeaderLines)
                line.WriteXml(writer);
            writer.WriteEndElement();
        }
    }
}
