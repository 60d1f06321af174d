/*
 * Abstract base for stored values: each subtype reports its ValueType kind, converts to text and
 * to a double, exposes a raw attribute value and writes itself as XML.
 */
using System;
using System.Xml;

namespace EVRALIX.Project.Types
    {
    public abstract class Value
        {
        abstract public ValueType ValueType
            {
            get;
            }
        public abstract override string ToString();
        public abstract Double ToDouble();
        public abstract Object AttrValue
            {
            get;
            }
        abstract public void WriteXml(XmlWriter writer);
        abstract public void WriteXml(XmlWriter writer, string localName);
        }
    }
