/*
 * Holds one project parameter (template reference, description, unit, optional default value and
 * usage) and converts it to and from two binary layouts and XML. Write/Read and
 * WriteEmbeddedFormat/ReadEmbeddedFormat must keep the same field order: version, template ID,
 * description, unit, a has-default flag, a value-kind byte with the value, then usage. Binary
 * reading resolves the template through the ProjectData held as the reader's context. XML import
 * is driven node by node by MlReader: InitializeReader sets scratch slots on the reader, Import
 * fills them as the ID and Name nodes arrive, and ReaderPostProcessing clears them.
 */
using EVRALIX.Serialization;
using EVRALIX.Xml;
using System.Xml;

namespace EVRALIX.Project.Types
{
    /// <summary>
    /// Class implementing a Parameter in a project. Initialize before using
    /// </summary>
    public class Parameter : IDSISerializer, IXmlReader, IXmlReaderPreProcess, IXmlReaderPostProcessing, IDSIEmbeddedSerializer
    {
        /// <summary>
        /// Written as the leading Int16 of the standard layout; Read consumes it without checking
        /// it.
        /// </summary>
        private static readonly short FILEVER = 100;
        /// <summary>
        /// Leading Int16 of the embedded layout, kept separate so the two layouts are versioned
        /// independently; ReadEmbeddedFormat also skips it unchecked.
        /// </summary>
        private static readonly short EmbeddedFILEVER = 100;

        /// <summary>
        /// Message handed to MlReader.ReadData when the DefaultValue node is imported.
        /// </summary>
        internal readonly string Error_ValueError = "Error - Attribute Value Read Error";

        /// <summary>
        /// Constructor of the class.<para />
        /// It is mandatory to set the Template before use
        /// </summary>
        public Parameter()
        {
        }

        #region Properties
        /// <summary>
        /// Identification of the base type of the parameter (low level, independent of project)
        /// </summary>
        public ValueTemplate Template { get; set; }

        /// <summary>
        /// Description of the parameter, for the user
        /// </summary>
        public string Description { get; set; } = string.Empty;

        /// <summary>
        /// Unit of the parameter value
        /// </summary>
        public string Unit { get; set; } = string.Empty;

        /// <summary>
        /// Default value (null if not existent)
        /// </summary>
        public Value DefaultValue { get; set; }

        /// <summary>
        /// Usage property of the parameter
        /// </summary>
        public ParameterUsage Usage { get; set; } = ParameterUsage.InOut;
        #endregion

        #region File Read / Write
        /// <summary>
        /// read from a binary file
        /// MUST be initialized with the Template value before use !
        /// </summary>
        /// <param name="reader"></param>
        public void Read(ProjectReader reader)
        {
            // Skips the version short so the stream is positioned on the template ID.
            reader.ReadInt16();
            int Paramsid = reader.ReadInt32();
            // The template can only be resolved against a loaded ProjectData; with any other
            // context the parameter is left without a template.
            if (reader.PrimeContext is ProjectData project)
            {
                Template = project.Parameters.FindtemplateByID(Paramsid);
            }
            else
            {
                Template = null;
            }

            Description = reader.ReadString();
            Unit = reader.ReadString();

            // Mirrors the flag written by Write: false means no default value follows and the next
            // byte is the usage.
            if (reader.ReadBoolean())
            {
                // The kind byte chooses the concrete type; any byte other than Primitive is read
                // as a CustomValue.
                if (reader.ReadByte() == (byte)ValueType.Primitive)
                {
                    DefaultValue = reader.ReadObject<PrimitiveValue>();
                }
                else
                {
                    DefaultValue = reader.ReadObject<CustomValue>();
                }
            }
            else
            {
                DefaultValue = null;
            }
            // Usage is the last field, so reading it leaves the stream at the end of this record.
            Usage = (ParameterUsage)reader.ReadByte();
        }

        /// <summary>
        /// Storing to a binary file
        /// </summary>
        /// <param name="writer"></param>
        /// <returns>Number of bytes written</returns>
        public int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            // A missing template is stored as ID 0 so the record keeps its fixed size.
            writer.Write(Template?.ID ?? 0);
            int s = writer.WriteString(Description);
            s += writer.WriteString(Unit);
            // Acts as a null check; only a present value gets the true flag, the kind byte and the
            // object payload.
            if (DefaultValue is Value)
            {
                writer.Write(true);
                writer.Write((byte)DefaultValue.ValueType);
                // Counts the one-byte kind discriminator, which is not included in the 8 returned
                // below.
                s++;
                if (DefaultValue.ValueType == ValueType.Primitive)
                {
                    s += writer.WriteObject(DefaultValue as PrimitiveValue);
                }
                else
                {
                    s += writer.WriteObject(DefaultValue as CustomValue);
                }
            }
            else
            {
                writer.Write(false);
            }
            writer.Write((byte)Usage);
            // The 8 covers the fixed fields that Read consumes: the Int16 version (2), the Int32
            // template ID (4), the has-default boolean (1) and the usage byte (1). For example,
            // two strings of 5 bytes each and no default give 8 + 10 = 18.
            return 8 + s;
        }

        #endregion

        #region Embedded File Read / Write
        /// <summary>
        /// read from a binary file embeddded in another file
        /// MUST be initialized with the Template value before use !
        /// </summary>
        /// <param name="reader"></param>
        public void ReadEmbeddedFormat(ProjectReader reader)
        {
            // Same layout as Read except that the default value uses the embedded object format;
            // the leading version short is skipped.
            reader.ReadInt16();
            int Paramsid = reader.ReadInt32();
            if (reader.PrimeContext is ProjectData project)
            {
                Template = project.Parameters.FindtemplateByID(Paramsid);
            }
            else
            {
                Template = null;
            }
            Description = reader.ReadString();
            Unit = reader.ReadString();

            if (reader.ReadBoolean())
            {
                if (reader.ReadByte() == (byte)ValueType.Primitive)
                {
                    DefaultValue = reader.ReadEmbeddedObject<PrimitiveValue>();
                }
                else
                {
                    DefaultValue = reader.ReadEmbeddedObject<CustomValue>();
                }
            }
            else
            {
                DefaultValue = null;
            }
            Usage = (ParameterUsage)reader.ReadByte();
        }

        /// <summary>
        /// Storing to a binary file
        /// </summary>
        /// <param name="writer"></param>
        /// <returns>Number of bytes written</returns>
        public int WriteEmbeddedFormat(ProjectWriter writer)
        {
            // Must stay field-for-field in step with ReadEmbeddedFormat; only the version constant
            // and the value calls differ from Write.
            writer.Write(EmbeddedFILEVER);
            writer.Write(Template?.ID ?? 0);
            int s = writer.WriteString(Description);
            s += writer.WriteString(Unit);
            if (DefaultValue is Value)
            {
                writer.Write(true);
                writer.Write((byte)DefaultValue.ValueType);
                s++;
                if (DefaultValue.ValueType == ValueType.Primitive)
                {
                    s += writer.WriteEmbeddedObject(DefaultValue as PrimitiveValue);
                }
                else
                {
                    s += writer.WriteEmbeddedObject(DefaultValue as CustomValue);
                }
            }
            else
            {
                writer.Write(false);
            }
            writer.Write((byte)Usage);
            return 8 + s;
        }
        #endregion
        #region ToString
        public override string ToString()
        {
            // Shows the default value's text, or an empty string when the parameter has none.
            return DefaultValue?.ToString() ?? string.Empty;
        }
        #endregion
        #region XML Reader

        void IXmlReaderPreProcess.InitializeReader(MlReader reader)
        {
            // Slot 0 tracks whether Parameter_ID has been read and slot 1 whether Name has,
            // because the two nodes can arrive in either order.
            reader.Tests = [false, false];
            reader.Parameters = ["", ""];
        }

        bool IXmlReader.Import(MlReader reader, string NodeName)
        {
            ProjectData project = reader.LoadedObject as ProjectData;
            string id = string.Empty;
            string name = string.Empty;
            // Rebuilds the scratch arrays if InitializeReader did not run or left them too short,
            // so that indexing 0 and 1 below cannot fail.
            if (reader.Parameters is not object[] params1 || params1.Length < 2)
            {
                reader.Parameters = [string.Empty, string.Empty];
            }

            if (reader.Tests is not bool[] tests || tests.Length < 2)
            {
                reader.Tests = new bool[2];
            }

            // The first of ID or Name looks up the template by its own key; the second combines it
            // with the stored value. For example, Name "Gain" first calls
            // FindOrAddTemplateByName("Gain"), then Parameter_ID "12" calls
            // FindOrAddTemplateByNameFillID("12", "Gain").
            if (NodeName.Equals("Parameter_ID"))
            {
                reader.Parameters[0] = id = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
                reader.Tests[0] = true;
                if (reader.Tests[1])
                {
                    name = reader.Parameters[1] as string ?? string.Empty;
                    Template = project?.Parameters.FindOrAddTemplateByNameFillID(id, name);
                }
                else
                {
                    Template = project?.Parameters.FindOrAddTemplateByID(id);
                }
            }
            else if (NodeName.Equals("Name"))
            {
                reader.Parameters[1] = name = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
                reader.Tests[1] = true;
                if (reader.Tests[0])
                {
                    id = reader.Parameters[0] as string ?? string.Empty;
                    Template = project?.Parameters.FindOrAddTemplateByIDFillName(id, name);
                }
                else
                {
                    Template = project?.Parameters.FindOrAddTemplateByName(name);
                }
            }
            else if (NodeName.Equals("Description"))
            {
                Description = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("Unit"))
            {
                Unit = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("DefaultValue"))
            {
                // The nested PrimitiveValue or CustomValue child node is handed to ImportValue.
                reader.ReadData(ImportValue, NodeName, Error_ValueError);
            }
            else if (NodeName.Equals("Usage"))
            {
                // Text that does not match any StringValue, including empty text, parses to
                // ParameterUsage.In rather than to the property's InOut default.
                Usage = ParameterUsageClass.ParseString(reader.ReadTextNodeValue(NodeName) ?? string.Empty);
            }
            else
            {
                // Returning false tells MlReader that this node name is not handled here.
                return false;
            }
            return true;
        }

        /// <summary>
        /// Callback for the children of DefaultValue; the node name chooses the concrete value
        /// type, and unknown names return false.
        /// </summary>
        private bool ImportValue(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("PrimitiveValue"))
            {
                DefaultValue = reader.ReadClassData<PrimitiveValue>(NodeName);
            }
            else if (NodeName.Equals("CustomValue"))
            {
                DefaultValue = reader.ReadClassData<CustomValue>(NodeName);
            }
            else
            {
                return false;
            }
            return true;
        }

        void IXmlReaderPostProcessing.ReaderPostProcessing(MlReader reader)
        {
            // Clears the scratch state so the flags and stored ID or Name don't remain on the
            // shared reader after this object.
            reader.Tests = null;
            reader.Parameters = null;
        }

        #endregion

        /// <summary>
        /// Writes the element names that Import recognises; Parameter_ID and Name come from the
        /// template, DefaultValue is left out when null, and Usage uses the same StringValue text
        /// that ParseString matches.
        /// </summary>
        public void WriteXml(XmlWriter writer, string localName)
        {
            writer.WriteStartElement(localName);
            writer.WriteElementString("Parameter_ID", Template?.LiteralID);
            writer.WriteElementString("Name", Template?.Name);
            writer.WriteElementString("Description", Description);
            writer.WriteElementString("Unit", Unit);
            DefaultValue?.WriteXml(writer, "DefaultValue");
            writer.WriteElementString("Usage", Usage.ToXmlString());
            writer.WriteEndElement();  //name
        }
    }
}
