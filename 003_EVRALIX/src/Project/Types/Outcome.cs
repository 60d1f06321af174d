/*
 * Represents one outcome, with an ID, a name, an optional typed value, a description and an
 * interpretation ID, stored in a binary format and in XML. The binary form writes a presence flag
 * and a type byte before the value, so Read can choose between PrimitiveValue and CustomValue. XML
 * import resolves both IDs through the main project loader.
 */
using EVRALIX.Serialization;
using EVRALIX.Utility;
using EVRALIX.Xml;
using System;
using System.Xml;

namespace EVRALIX.Project.Types
{
    public class Outcome : IDSISerializer, IXmlReader
    {
        /// <summary>
        /// Passed to the reader as the error text for when the Value element fails to read.
        /// </summary>
        internal readonly string Error_ValueError = "Error - Attribute Value Read Error";

        public int ID { get; set; }
        public String Name { get; set; } = string.Empty;
        public Value? Value { get; set; }
        public String Description { get; set; } = string.Empty;
        public Int32 Interpretation_ID { get; set; }

        public Outcome()
        { Initialize(); }

        /// <summary>
        /// Resets every field to an empty value. The constructor calls it, and because it is
        /// virtual, a subclass override also runs from the base constructor.
        /// </summary>
        public virtual void Initialize()
        {
            ID = 0;
            Name = string.Empty;
            Value = null;
            Description = string.Empty;
            Interpretation_ID = 0;
        }
        
        public virtual void Read(ProjectReader reader)
        {
            Int16 ver = reader.ReadInt16();
            ID = reader.ReadInt32();
            Name = reader.ReadString();
            // A false flag means no value follows. Otherwise a type byte of 0 reads a
            // PrimitiveValue and any other byte reads a CustomValue.
            if (reader.ReadBoolean())
            {
                if (reader.ReadByte() == 0)
                    Value = reader.ReadObject<PrimitiveValue>();
                else
                    Value = reader.ReadObject<CustomValue>();
            }
            else
                Value = null;
            Description = reader.ReadString();
            // If reading this last field fails, the error is logged and Interpretation_ID keeps
            // its prior value, which is 0 after construction.
            try // older versions might not have this
            {
                Interpretation_ID = reader.ReadInt32();
            }
            catch(Exception ex)
            { ErrorLog.Report(ex); }
        }

        private static readonly Int16 FILEVER = 100;
        /// <summary>
        /// The 11 covers the version (2), ID (4), presence flag (1) and Interpretation_ID (4); the
        /// type byte is counted separately by bytes++.
        /// </summary>
        public virtual int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            writer.Write(ID);
            int bytes = writer.WriteString(Name);
            if (Value != null)
            {
                writer.Write(true); // value type is present
                // Read inspects this ValueType byte to choose the concrete value type.
                writer.Write((byte)Value.ValueType);
                bytes++;
                if (Value.ValueType == ValueType.Primitive)
                    bytes += writer.WriteObject((PrimitiveValue)Value);
                else
                    bytes += writer.WriteObject((CustomValue)Value);
            }
            else
                writer.Write(false);    // value type is not present so there's no more data
            bytes += writer.WriteString(Description);
            writer.Write(Interpretation_ID);
            return 11 + bytes;
        }

        /// <summary>
        /// Both IDs are mapped from their text through ProjectLoader.MainLoader and become 0 when
        /// no loader is set; the Value element is handed to ImportValue.
        /// </summary>
        public virtual bool Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("Outcome_ID"))
                ID = ProjectLoader.MainLoader?.GetTestOutcomeID(reader.ReadTextNodeValue(NodeName) ?? string.Empty) ?? 0;
            else if (NodeName.Equals("Name"))
                Name = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals("Value"))
                reader.ReadData(ImportValue, NodeName, Error_ValueError);
            else if (NodeName.Equals("Description"))
                Description = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals("Interpretation_ID"))
                Interpretation_ID = ProjectLoader.MainLoader?.GetInterpretationID(reader.ReadTextNodeValue(NodeName) ?? string.Empty) ?? 0;
            else
                return false;
            return true;
        }

        /// <summary>
        /// The child element's name picks the concrete value type; an unknown name returns false.
        /// </summary>
        private bool ImportValue(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("PrimitiveValue"))
                Value = reader.ReadClassData<PrimitiveValue>(NodeName);
            else if (NodeName.Equals("CustomValue"))
                Value = reader.ReadClassData<CustomValue>(NodeName);
            else
                return false;
            return true;
        }
        
        public void WriteXml(XmlWriter writer, string localName)
        {
            writer.WriteStartElement(localName);
            writer.WriteElementString("Outcome_ID", ID.ToString());
            writer.WriteElementString("Name", Name);
            // Value is written only when present, under a Value element that Import routes to
            // ImportValue.
            Value?.WriteXml(writer, "Value");
            writer.WriteElementString("Description", Description);
            writer.WriteElementString("Interpretation_ID", Interpretation_ID.ToString());
            writer.WriteEndElement();
        }

    }
}
