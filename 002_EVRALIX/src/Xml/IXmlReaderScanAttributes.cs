/*
 * Receives attributes as one name and value pair per call.
 */
using System;

namespace EVRALIX.Xml;

public interface IXmlReaderScanAttributes
{
    void ScanAttributes(String name, String value);
}
