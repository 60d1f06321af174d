/*
 * Keeps embedded versions in a list in the order the reader meets them, and writes them back in
 * that order inside one wrapping element.
 */
using System.Xml;
using EVRALIX.Xml;

namespace EVRALIX.EmbeddedFormat
{
    /// <summary>
    /// The published versions of an embedded configuration, oldest first, each written as an
    /// EmbeddedVersion element.
    /// </summary>
    public class EmbeddedVersionCollection : List<EmbeddedVersion>, IXmlReader
    {
        public bool Import(MlReader reader, string NodeName)
        {
            // A false result leaves the node unhandled here; string.Equals compares ordinally, so
            // the match is case-sensitive.
            if (!NodeName.Equals("EmbeddedVersion"))
                return false;
            EmbeddedVersion version = reader.ReadClassData<EmbeddedVersion>(NodeName);
            // A null read is skipped, but the node still counts as handled.
            if (version != null)
                Add(version);
            return true;
        }

        public void WriteXml(XmlWriter writer, string localName)
        {
            writer.WriteStartElement(localName);
            foreach (EmbeddedVersion version in this)
                version.WriteXml(writer, "EmbeddedVersion");
            writer.WriteEndElement();
        }
    }
}
