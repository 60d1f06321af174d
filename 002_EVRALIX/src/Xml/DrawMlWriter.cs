using System.Xml;
using Draw = EVRALIX.Draw;

namespace EVRALIX.Xml
{
    public class DrawMlWriter
    {

        /// <summary>
        /// Writes an empty element named NodeName that holds the scale only as XScale and YScale
        /// attributes.
        /// </summary>
        public static void WriteAttributeScaleValue(XmlWriter writer, Draw.Scale scale, string NodeName)
        {
            writer.WriteStartElement(NodeName);
            // ToString uses the current culture, so the decimal separator in the XML can differ
            // from one machine to another.
            writer.WriteAttributeString("XScale", scale.XScale.ToString());
            writer.WriteAttributeString("YScale", scale.YScale.ToString());
            writer.WriteEndElement();
        }

    }

}
