/*
 * Stores an ordered list of typed items and moves them between binary and XML forms. Binary output
 * writes a 16-bit version, then an int count, then for each item a type byte followed by a string
 * or a nested serialized object. The embedded variants use the same layout but nest objects
 * through the embedded calls. Reading discards the version and rebuilds the list from scratch. In
 * XML each item is a child element named by its type's StringValue attribute, or by the enum name
 * if it has none.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml;
using EVRALIX.Enums;
using EVRALIX.Project.Types.PrimitiveTypes;
using EVRALIX.Serialization;
using EVRALIX.Xml;

namespace EVRALIX.Project.Types
{
    /// <summary>
    /// A value of one of the DiagML primitive types. In XML each value is an element named by its
    /// type ("string", "int", "file", "array", ...); simple types hold their text, file, array and
    /// group hold a FileValue, ArrayValue or GroupValue.
    /// </summary>
    public class PrimitiveValue : Value, IDSISerializer, IXmlReader, IDSIEmbeddedSerializer
    {
        /// <summary>
        /// Written ahead of the values; Read and ReadEmbeddedFormat read it back and discard it.
        /// </summary>
        private static readonly short FILEVER = 100;
        private static readonly short EmbeddedFILEVER = 100;

        public override ValueType ValueType => ValueType.Primitive;

        public List<PrimitiveItem> Values { get; } = new List<PrimitiveItem>();

        public PrimitiveValue()
        {
        }

        /// <summary>
        /// Starts with one empty value of the given type.
        /// </summary>
        public PrimitiveValue(PrimType primType)
        {
            // NewValue gives file, array and group their empty objects and every other type an
            // empty string.
            Values.Add(new PrimitiveItem(primType, NewValue(primType)));
        }

        private static object NewValue(PrimType primType)
        {
            switch (primType)
            {
                case PrimType.File: return new FileValue();
                case PrimType.Array: return new ArrayValue();
                case PrimType.Group: return new GroupValue();
                default: return string.Empty;
            }
        }

        /// <summary>
        /// Items holding "3" and "abc" give "3, abc".
        /// </summary>
        public override string ToString() => string.Join(", ", Values.Select(v => v.ToString()));

        /// <summary>
        /// The first value read as a number; 0 when there is none or it is not numeric.
        /// </summary>
        public override double ToDouble()
        {
            // Only the first item counts, parsed with the invariant culture, so "1.5" gives 1.5 in
            // any locale. "1,5" fails NumberStyles.Float and gives 0.
            return Values.Count > 0 && double.TryParse(Values[0].ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? d : 0.0;
        }

        /// <summary>
        /// Null when there are no items.
        /// </summary>
        public override object AttrValue => Values.Count > 0 ? Values[0].Value : null;

        #region Binary

        public void Read(ProjectReader reader)
        {
            reader.ReadInt16();
            ReadValues(reader, false);
        }

        public int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            // Two bytes for the Int16 version plus the bytes counted by WriteValues.
            return 2 + WriteValues(writer, false);
        }

        public void ReadEmbeddedFormat(ProjectReader reader)
        {
            reader.ReadInt16();
            ReadValues(reader, true);
        }

        public int WriteEmbeddedFormat(ProjectWriter writer)
        {
            writer.Write(EmbeddedFILEVER);
            return 2 + WriteValues(writer, true);
        }

        /// <summary>
        /// The count, then for each value its type byte and the value: text for the simple types,
        /// the object for file, array and group.
        /// </summary>
        private int WriteValues(ProjectWriter writer, bool embedded)
        {
            writer.Write(Values.Count);
            // Four bytes for the int count. Each item adds one for its type byte plus what the
            // string or object write returns.
            int n = 4;
            foreach (PrimitiveItem item in Values)
            {
                writer.Write((byte)item.PrimType);
                n += 1;
                // The choice follows the value's runtime type. A text item is written through
                // ToString, so a null value is written as an empty string.
                if (item.Value is IDSISerializer obj)
                    n += embedded ? writer.WriteEmbeddedObject((IDSIEmbeddedSerializer)obj) : writer.WriteObject(obj);
                else
                    n += writer.WriteString(item.ToString());
            }
            return n;
        }

        private void ReadValues(ProjectReader reader, bool embedded)
        {
            // Clearing first makes a read into a reused instance replace its items rather than
            // append to them.
            Values.Clear();
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                PrimType primType = (PrimType)reader.ReadByte();
                object value;
                // The choice follows the type byte, not the value. It agrees with WriteValues only
                // while file, array and group items hold their matching objects and every other
                // type holds text.
                switch (primType)
                {
                    case PrimType.File: value = embedded ? reader.ReadEmbeddedObject<FileValue>() : reader.ReadObject<FileValue>(); break;
                    case PrimType.Array: value = embedded ? reader.ReadEmbeddedObject<ArrayValue>() : reader.ReadObject<ArrayValue>(); break;
                    case PrimType.Group: value = embedded ? reader.ReadEmbeddedObject<GroupValue>() : reader.ReadObject<GroupValue>(); break;
                    default: value = reader.ReadString(); break;
                }
                Values.Add(new PrimitiveItem(primType, value));
            }
        }

        #endregion

        #region Xml

        private static string XmlName(PrimType primType)
        {
            // Falls back to the enum member's own name when it has no StringValue attribute.
            FieldInfo field = typeof(PrimType).GetField(primType.ToString());
            StringValueAttribute[] attributes = field == null ? Array.Empty<StringValueAttribute>() : (StringValueAttribute[])field.GetCustomAttributes(typeof(StringValueAttribute), false);
            return attributes.Length > 0 ? attributes[0].StringValue : primType.ToString();
        }

        public bool Import(MlReader reader, string NodeName)
        {
            // The first member whose element name matches wins, and one item is appended per
            // recognised node. Values is not cleared, so importing adds to any existing items. An
            // unrecognised node returns false.
            foreach (PrimType primType in Enum.GetValues(typeof(PrimType)))
            {
                if (!XmlName(primType).Equals(NodeName))
                    continue;
                object value;
                switch (primType)
                {
                    case PrimType.File: value = reader.ReadClassData<FileValue>(NodeName); break;
                    case PrimType.Array: value = reader.ReadClassData<ArrayValue>(NodeName); break;
                    case PrimType.Group: value = reader.ReadClassData<GroupValue>(NodeName); break;
                    // Text values keep their whitespace.
                    default: value = reader.ReadTextNodeValueWithWhiteSpace(NodeName) ?? string.Empty; break;
                }
                Values.Add(new PrimitiveItem(primType, value));
                return true;
            }
            return false;
        }

        public override void WriteXml(XmlWriter writer) => WriteXml(writer, "PrimitiveValue");

        public override void WriteXml(XmlWriter writer, string localName)
        {
            writer.WriteStartElement(localName);
            foreach (PrimitiveItem item in Values)
            {
                string name = XmlName(item.PrimType);
                // The structured values write their children and close the element opened here.
                switch (item.Value)
                {
                    case FileValue file: writer.WriteStartElement(name); file.WriteXml(writer); break;
                    case ArrayValue array: writer.WriteStartElement(name); array.WriteXml(writer); break;
                    case GroupValue group: writer.WriteStartElement(name); group.WriteXml(writer); break;
                    // Every non-structured item is written as a text element of its type's name.
                    default: writer.WriteElementString(name, item.ToString()); break;
                }
            }
            // Closes the outer element opened with localName.
            writer.WriteEndElement();
        }

        #endregion
    }
}
