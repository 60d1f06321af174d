/*
 * Holds one project parameter setting: a template reference resolved by ID through the surrounding
 * ProjectData, plus an optional value that is either primitive or custom. Read and Write share one
 * binary layout of version, template ID and assigned flag, followed, when assigned, by a type byte
 * and the value's own payload. WriteEmbeddedFormat emits the same layout under its own version
 * constant. XML import resolves the template by literal ID instead, and hands the nested Value
 * node to ImportValue to pick the concrete value class.
 */
using EVRALIX.Serialization;
using EVRALIX.Xml;
using System;
using System.Xml;

namespace EVRALIX.Project.Types
{
    /// <summary>
    /// Project Parameter Value Item
    /// </summary>
    public class ParameterValue : IDSISerializer, IXmlReader
    {
        private static readonly Int16 FILEVER = 100;
        private static readonly Int16 EmbeddedFILEVER = 100;

        /// <summary>
        /// Left null when no ProjectData context is available while reading, and written as ID 0
        /// when null.
        /// </summary>
        public ValueTemplate? Template { get; set; } = null;

        public Value? Value { get; set; } = null;

        /// <summary>
        /// Constructor
        /// </summary>
        public ParameterValue() : base()
        {
            this.Initialize();
        }

        /// <summary>
        /// Initialize
        /// </summary>
        public void Initialize()
        {
            Template = null;
            Value = null;
        }

        /// <summary>
        /// Read
        /// </summary>
        /// <param name="reader">ProjectReader</param>
        public void Read(ProjectReader reader)
        {
            Int16 fileVersion = reader.ReadInt16();
            Int32 TemplateID = reader.ReadInt32();
            // The template is looked up only when the reader's context is a ProjectData; otherwise
            // the ID is still consumed, so the following fields stay aligned.
            if(reader.PrimeContext is ProjectData projectData)
                this.Template = projectData.Parameters.FindtemplateByID(TemplateID);
            else
                this.Template = null;
            bool Assigned = reader.ReadBoolean();
            if(Assigned)
            {
                byte valueType = reader.ReadByte();
                // Any type byte other than Primitive is read as a CustomValue, so this byte must
                // match what Write emitted for the value.
                if(valueType == (byte)ValueType.Primitive)
                    this.Value = reader.ReadObject<PrimitiveValue>();
                else
                    this.Value = reader.ReadObject<CustomValue>();
            }
            else
                this.Value = null;
        }

        /// <summary>
        /// Write
        /// </summary>
        /// <param name="writer">ProjectWriter</param>
        public int Write(ProjectWriter writer)
        {
            int result = 0;
            writer.Write(FILEVER);
            writer.Write(Template?.ID ?? 0);
            if(Value != null)
            {
                writer.Write(true);
                writer.Write((byte)Value.ValueType);
                result += 1;
                if(Value.ValueType == ValueType.Primitive)
                    result += writer.WriteObject((PrimitiveValue)Value);
                else
                    result += writer.WriteObject((CustomValue)Value);
            }
            else
                writer.Write(false);
            // The constant 7 covers the version, template ID and assigned flag written before the
            // optional payload (2 + 4 + 1 at their binary sizes). result adds one for the type
            // byte plus the value's own count, so a null Value returns 7.
            return 7 + result;
        }

        /// <summary>
        /// WriteEmbeddedFormat
        /// </summary>
        /// <param name="writer">ProjectWriter</param>
        public int WriteEmbeddedFormat(ProjectWriter writer)
        {
            int result = 0;
            // Same layout as Write, differing only in the version constant stamped at the front.
            writer.Write(EmbeddedFILEVER);
            writer.Write(Template?.ID ?? 0);
            if(Value != null)
            {
                writer.Write(true);
                writer.Write((byte)Value.ValueType);
                result += 1;
                if(Value.ValueType == ValueType.Primitive)
                    result += writer.WriteObject((PrimitiveValue)Value);
                else
                    result += writer.WriteObject((CustomValue)Value);
            }
            else
                writer.Write(false);
            return 7 + result;
        }

        internal readonly string Error_ValueError = "Error - Attribute Value Read Error";

        bool IXmlReader.Import(EVRALIX.Xml.MlReader reader, string NodeName)
        {
            // Contains is a substring test, so any node name that includes Parameter_ID is treated
            // as the template reference; a missing text value is looked up as an empty string.
            if(NodeName.Contains("Parameter_ID"))
            {
                if(reader.LoadedObject is ProjectData projectData)
                    this.Template = projectData.Parameters.FindtemplateByLiteralID(reader.ReadTextNodeValue(NodeName) ?? string.Empty);
                else
                    this.Template = null;
                return true;
            }
            if (NodeName.Equals("Value"))
            {
                // Child nodes of Value are dispatched to ImportValue, and Error_ValueError is the
                // message passed to the reader for failures there.
                reader.ReadData(new EVRALIX.Xml.MlReader.Import(ImportValue), NodeName, Error_ValueError);
                return true;
            }
            return false;
        }

        private bool ImportValue(EVRALIX.Xml.MlReader reader, string NodeName)
        {
            // Returning false leaves any child other than PrimitiveValue or CustomValue unhandled
            // and keeps the current Value.
            if (NodeName.Equals("PrimitiveValue"))
                this.Value = reader.ReadClassData<EVRALIX.Project.Types.PrimitiveValue>(NodeName);
            else if (NodeName.Equals("CustomValue"))
                this.Value = reader.ReadClassData<EVRALIX.Project.Types.CustomValue>(NodeName);
            else
                return false;
            return true;
        }
    }
}
