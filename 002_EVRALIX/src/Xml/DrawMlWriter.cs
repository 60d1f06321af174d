using System.Globalization;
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
            // ToString uses the invariant culture, so the decimal separator in the XML is the same
            // on every machine.
            writer.WriteAttributeString("XScale", scale.XScale.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("YScale", scale.YScale.ToString(CultureInfo.InvariantCulture));
            writer.WriteEndElement();
        }

    }

}
