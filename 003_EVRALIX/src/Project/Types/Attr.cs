/*
 * Holds one attribute: a ValueTemplate looked up in the project's attribute list, an optional
 * primitive or custom Value, and a user-edited string whose comparison with the value sets
 * IsDefault. The binary paths (Read/Write and the embedded pair) carry a version short, the
 * template ID, a presence flag and a value-type byte, and turn the ID back into a template through
 * the reader's ProjectData context. XML import runs in three steps: InitializeReader sets up two
 * flag slots and two parameter slots, Import runs once per child node and pairs Attribute_ID with
 * Name in either order, and ReaderPostProcessing clears the slots.
 */
using System;
using System.Xml;
using System.Xml.XPath;
using EVRALIX.Xml;
using EVRALIX.Serialization;

namespace EVRALIX.Project.Types
{
   /// <summary>
   /// Attr class holds the data of an attribute
   /// </summary>
   public class Attr : IDSISerializer, IXmlReader, IXmlReaderPreProcess, IXmlReaderPostProcessing, IDSIEmbeddedSerializer
   {
      /// <summary>
      /// Version number written at the head of the standard binary record.
      /// </summary>
      static readonly short FILEVER = 100;
      /// <summary>
      /// Version number written at the head of the embedded binary record.
      /// </summary>
      static readonly short EmbeddedFILEVER = 100;
      /// <summary>
      /// Message handed to the XML reader when the Value child node fails to read.
      /// </summary>
      internal readonly string Error_ValueError = "Error - Attribute Value Read Error";

      #region public properties
      /// <summary>
      /// Gets or sets the value of the Attribute Template.
      /// </summary>
      public ValueTemplate Template { get; set; }

      /// <summary>
      /// Gets or sets the value of the Attribute Value.
      /// </summary>
      public Value Value { get; set; }

      string editedValue;
      /// <summary>
      /// Gets or sets the value of the edited Attribute value.
      /// </summary>
      public string EditedValue
      {
         get { return editedValue; }
         // IsDefault is recomputed only when the text actually changes. With Value "5": edited "5"
         // gives true, "6" gives false, and a blank edit gives false. With a blank or missing
         // Value, only a blank edit gives true.
         set
         {
            if (editedValue == value)
               return;
            editedValue = value;
            if (Value != null)
            {
               string valueString = Value?.ToString() ?? string.Empty;
               if (string.IsNullOrWhiteSpace(valueString))
               {
                  if (string.IsNullOrWhiteSpace(EditedValue))
                     IsDefault = true;
                  else
                     IsDefault = false;
               }
               else
               {
                  if (string.IsNullOrWhiteSpace(EditedValue))
                     IsDefault = false;
                  else
                     IsDefault = valueString == EditedValue;
               }
            }
            else
            {
               if (string.IsNullOrWhiteSpace(EditedValue))
                  IsDefault = true;
               else
                  IsDefault = false;
            }
         }
      }

      /// <summary>
      /// Gets a value indicating whether the attribute value data is in is the default for the attribute type.
      /// </summary>
      public bool IsDefault
      { get; set; }
      #endregion

      #region constructors

      /// <summary>
      /// Initializes a new instance of the Attr class.
      /// </summary>
      public Attr()
      {
         // Assigning null to EditedValue inside Initialize is skipped by the setter's equality
         // check when the field is already null, so Initialize sets IsDefault directly afterwards.
         Initialize();
      }

      /// <summary>
      /// Initializes a new instance of the Attr class.
      /// </summary>
      /// <param name="template">an attribute template value</param>
      /// <param name="primType">the primitive type of the value</param>
      public Attr(ValueTemplate template, PrimType primType)
      {
         Template = template;
         // Starts the attribute with an empty primitive value of the given type instead of leaving
         // Value null.
         Value = new PrimitiveValue(primType);
      }

      #endregion constructors
      #region public methods

      /// <summary>
      /// Resets the properties to their defaults.
      /// </summary>
      public void Initialize()
      {
         Template = null;
         Value = null;
         EditedValue = null;
         // Set explicitly because the EditedValue setter may have returned early without touching
         // IsDefault.
         IsDefault = true;
      }

      #endregion Public Methods
      #region IDSISerializer Members

      /// <summary>
      /// Designation System for Industry Serialized Reader.
      /// </summary>
      /// <param name="reader">A serialized reader.</param>
      public void Read(ProjectReader reader)
      {
         // The fields are read in the same order Write emits them: version, template ID, presence
         // flag, type byte, then the value object.
         short filever = reader.ReadInt16();
         int ID = reader.ReadInt32();
         // The ID is resolved only against the project's attribute templates, so without a
         // ProjectData context the template stays null.
         if (reader.PrimeContext is ProjectData projectData)
            Template = projectData.Attributes.FindtemplateByID(ID);
         else
            Template = null;
         if (reader.ReadBoolean())
         {
            // The type byte chooses which concrete value class gets deserialized.
            if (reader.ReadByte() == (byte)ValueType.Primitive)
               Value = reader.ReadObject<PrimitiveValue>();
            else
               Value = reader.ReadObject<CustomValue>();
         }
         else
            Value = null;
      }

      /// <summary>
      /// Designation System for Industry Serialized Writer.
      /// </summary>
      /// <param name="writer">A serialized writer.</param>
      public int Write(ProjectWriter writer)
      {
         writer.Write(FILEVER);
         // An attribute without a template is written with ID 0.
         writer.Write(Template?.ID ?? 0);
         int count = 0;
         if (Value != null)
         {
            writer.Write(true);
            writer.Write((byte)(Value.ValueType));
            count += sizeof(byte);
            if (Value.ValueType == ValueType.Primitive)
               count += writer.WriteObject((PrimitiveValue)Value);
            else
               count += writer.WriteObject((CustomValue)Value);
         }
         else
            writer.Write(false);
         // The returned byte count adds the fixed header (short version, int ID, bool flag) to the
         // type byte and the value object's own size. A primitive value of 10 bytes, for example,
         // gives 2 + 4 + 1 + 1 + 10 = 18.
         return sizeof(short) + sizeof(int) + sizeof(bool) + count;
      }

      #endregion

      #region IDSIEmbeddedSerializer Members
      /// <summary>
      /// Reads the embedded record with the same field order as WriteEmbeddedFormat.
      /// </summary>
      public void ReadEmbeddedFormat(ProjectReader reader)
      {
         short filever = reader.ReadInt16();
         int ID = reader.ReadInt32();
         if (reader.PrimeContext is ProjectData projectData)
            Template = projectData.Attributes.FindtemplateByID(ID);
         else
            Template = null;
         if (reader.ReadBoolean())
         {
            if (reader.ReadByte() == (byte)ValueType.Primitive)
               Value = reader.ReadObject<PrimitiveValue>();
            else
               Value = reader.ReadObject<CustomValue>();
         }
         else
            Value = null;
      }

      /// <summary>
      /// Same layout as Write, but it stamps EmbeddedFILEVER and stores the value through
      /// WriteEmbeddedObject.
      /// </summary>
      public int WriteEmbeddedFormat(ProjectWriter writer)
      {
         writer.Write(EmbeddedFILEVER);
         writer.Write(Template?.ID ?? 0);
         int count = 0;
         if (Value != null)
         {
            writer.Write(true);
            writer.Write((byte)(Value.ValueType));
            count += sizeof(byte);
            if (Value.ValueType == ValueType.Primitive)
               count += writer.WriteEmbeddedObject((PrimitiveValue)Value);
            else
               count += writer.WriteEmbeddedObject((CustomValue)Value);
         }
         else
            writer.Write(false);
         return sizeof(short) + sizeof(int) + sizeof(bool) + count;
      }

      #endregion
      #region Overrides

      public override string ToString()
      {
         // An attribute with no value prints as an empty string.
         return (Value?.ToString() ?? string.Empty);
      }

      public double ToDouble()
      {
         if (Value != null)
         {
            return Value.ToDouble();
         }
         // An attribute with no value counts as 0.
         return 0;
      }
      #endregion
      #region IXmlReaderPreProcess Members
      /// <summary>
      /// performs steps required prior to reading the instance data.
      /// </summary>
      /// <param name="reader">The Xml reader</param>

      void IXmlReaderPreProcess.InitializeReader(MlReader reader)
      {
         // Tests[0] and Tests[1] record whether Attribute_ID and Name have been seen, and
         // Parameters holds their text, so the node read second can finish the template lookup.
         reader.Tests = new[] { false, false };
         reader.Parameters = new object[] { "", "" };
      }
      #endregion
      #region IXmlReader members
      bool IXmlReader.Import(MlReader reader, string NodeName)
      {
         ProjectData data = reader.LoadedObject as ProjectData;
         string ID = string.Empty;
         string name = string.Empty;
         // Rebuilds the slots if the pre-process step did not run or left them too short, so the
         // indexing below cannot go out of range.
         if (reader.Parameters == null || reader.Parameters.Length < 2)
            reader.Parameters = new object[] { string.Empty, string.Empty };
         if (reader.Tests == null || reader.Tests.Length < 2)
            reader.Tests = new[] { false, false };
         // When Name has already been read, the ID completes a lookup by name that fills in the
         // ID. Otherwise the template is found or added by ID alone and may be refined once Name
         // arrives.
         if (NodeName.Equals("Attribute_ID"))
         {
            reader.Parameters[0] = ID = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            reader.Tests[0] = true;
            if (reader.Tests[1])
            {
               name = reader.Parameters[1] as string ?? string.Empty;
               // With no ProjectData loaded, the template becomes null.
               Template = data?.Attributes.FindOrAddTemplateByNameFillID(ID, name);
            }
            else
               Template = data?.Attributes.FindOrAddTemplateByID(ID);
         }
         else if (NodeName.Equals("Name"))
         {
            reader.Parameters[1] = name = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            reader.Tests[1] = true;
            // Mirror image of the Attribute_ID branch: if the ID came first, the template is
            // looked up by ID and its name filled in.
            if (reader.Tests[0])
            {
               ID = reader.Parameters[0] as string ?? string.Empty;
               Template = data?.Attributes.FindOrAddTemplateByIDFillName(ID, name);
            }
            else
               Template = data?.Attributes.FindOrAddTemplateByName(name);
         }
         else if (NodeName.Equals("Value"))
            reader.ReadData(ImportValue, NodeName, Error_ValueError);
         else
            return false;
         return true;
      }

      /// <summary>
      /// Picks the concrete value class from the child element name; any other name is rejected
      /// with false.
      /// </summary>
      bool ImportValue(MlReader reader, string NodeName)
      {
         if (NodeName.Equals("PrimitiveValue"))
            Value = reader.ReadClassData<PrimitiveValue>(NodeName);
         else if (NodeName.Equals("CustomValue"))
            Value = reader.ReadClassData<CustomValue>(NodeName);
         else
            return false;
         return true;
      }

      #endregion
      #region IXmlReaderPostProcessing Members

      void IXmlReaderPostProcessing.ReaderPostProcessing(MlReader reader)
      {
         // Clears the shared slots so the next object read by the same reader does not see this
         // attribute's pairing state.
         reader.Tests = null;
         reader.Parameters = null;
      }
      #endregion
      #region IXmlWriter methods
      /// <summary>
      /// Writes the Attr instance data in xml format
      /// </summary>
      /// <param name="writer">The Xml writer</param>
      /// <param name="localName">The local name for the element</param>
      public void WriteXml(XmlWriter writer, string localName)
      {
         writer.WriteStartElement(localName);
         // Writes the Attribute_ID and Name elements that Import matches; a missing template
         // writes both as empty strings.
         writer.WriteElementString("Attribute_ID", Template?.LiteralID ?? string.Empty);
         writer.WriteElementString("Name", Template?.Name ?? string.Empty);
         // A missing value writes no value element at all.
         Value?.WriteXml(writer);

         writer.WriteEndElement();
      }
      #endregion
   }
}
