/*
 * A labelled numeric severity that can be stored in the binary project format, in an embedded
 * binary form, and as XML. Both binary forms write the same layout: an Int16 version, the label
 * string, then the double value. Equality, hashing and ordering all use Value alone, so two
 * severities with different labels but the same value are equal and sort together.
 */
using System;
using System.Xml;

using EVRALIX.Serialization;
using EVRALIX.Xml;

using System.Xml.Serialization;

namespace EVRALIX.Project.Design
{
    public class EndItemSeverity : IXmlReader, IDSISerializer, IEquatable<EndItemSeverity>, IComparable<EndItemSeverity>, IDSIEmbeddedSerializer
    {

        public double Value { get; set; }
        public String Label { get; set; } = string.Empty;

        public EndItemSeverity()
        {

        }



        static readonly short FILEVER = 100;
        public void Read(ProjectReader reader)
        {
            // Consumes the Int16 version without checking it, then reads the fields in the order
            // Write emits them.
            reader.ReadInt16();

            Label = reader.ReadString();
            Value = reader.ReadDouble();
        }

        static readonly short EmbeddedFILEVER = 100;
        public void ReadEmbeddedFormat(ProjectReader reader)
        {
            reader.ReadInt16();

            Label = reader.ReadString();
            Value = reader.ReadDouble();
        }

        public int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);

            int n = writer.WriteString(Label);
            writer.Write(Value);

            // 10 counts the 2-byte version and the 8-byte double; n is the size WriteString
            // reported for the label.
            return 10 + n;
        }

        public int WriteEmbeddedFormat(ProjectWriter writer)
        {
            writer.Write(EmbeddedFILEVER);

            int n = writer.WriteString(Label);
            writer.Write(Value);

            return 10 + n;
        }


        public override bool Equals(object? obj)
        {
            // Any object that is not an EndItemSeverity becomes null here and so compares unequal.
            var other = obj as EndItemSeverity;


            return Equals(other);
        }
        public bool Equals(EndItemSeverity? other)
        {
            if (other == null) { return false; }
            return Value.Equals(other.Value);
        }
        public int CompareTo(EndItemSeverity? other)
        {
            // A null other ranks below every instance.
            if (other == null) { return 1; }
            return this.Value.CompareTo(other.Value);
        }

        public override string ToString()
        {
            return Label;
        }



        bool IXmlReader.Import(MlReader reader, string NodeName)
        {
            // Returns false for node names it does not handle, so the caller can try elsewhere; a
            // missing label text becomes an empty string.
            if(NodeName.Equals("Severity_Label")) { Label = reader.ReadTextNodeValue(NodeName) ?? string.Empty; }
            else if (NodeName.Equals("Severity_Value")) { Value = reader.ReadDoubleNodeValue(NodeName); }
            else { return false; }

            return true;
        }
        public void WriteXml(XmlWriter writer, String localName)
        {
            writer.WriteStartElement(localName);
            
            writer.WriteElementString("Severity_Label",Label);
            // XmlConvert formats the double culture-invariantly, and the element names match those
            // Import recognises.
            writer.WriteElementString("Severity_Value",XmlConvert.ToString(Value));

            writer.WriteEndElement();
        }

        public override int GetHashCode()
        {
            return Value.GetHashCode();
        }
    }
}
