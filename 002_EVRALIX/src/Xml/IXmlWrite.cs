/*
 * Contract for types that write themselves to an XmlWriter.
 */
using System.Xml;

namespace EVRALIX.Xml;

public interface IXmlWrite
{
    void WriteXml(XmlWriter writer);
}
