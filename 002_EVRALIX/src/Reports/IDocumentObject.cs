/*
 * Report objects implement this to draw onto a TextControl at a scale and to write themselves as
 * XML.
 */
using System;
using System.Xml;
using EVRALIX.TXTextControl;

namespace EVRALIX.Reports;

public interface IDocumentObject
{
    void Draw(TextControl textControl, Single scale);
    void WriteXml(XmlWriter writer);
}
