/*
 * Records one redline: a design entity identified by hierarchy ID, text and integer entity IDs and
 * entity type, plus the property concerned, whether it is an attribute, the proposed value and a
 * comment. InitializeReader reads the ID and type attributes from XML, and the explicit
 * IXmlReader.Import reads one child element per call. WriteXml writes the redline back in the same
 * form.
 */
using EVRALIX.Project.Design;
using EVRALIX.Xml;

using System;
using System.Xml;

namespace DesignViewer.Commenting
{
	public class RedLineEntity : IXmlReaderPreProcess, IXmlReader
	{
		public HierData? HierData { get; set; }
		public string Hier_Ext_ID { get; set; } = "";
		public string Entity_ID { get; set; } = "";
		/// <summary>
		/// -1 marks an unset integer ID; WriteXml leaves the IntEntity_ID element out for it.
		/// </summary>
		public int IntEntity_ID { get; set; } = -1;
		public eXpressCommentEntityType EntityType { get; set; }
		public string Property { get; set; } = "";
		public bool IsAttribute { get; set; }
		public string ProposedValue { get; set; } = "";
		public string Comment { get; set; } = "";

		public RedLineEntity() { }
		public RedLineEntity(HierData hierData, string entityID, int intEntityID, eXpressCommentEntityType redlineEntityType,
			string property, bool isAttribute, string value, string comment = "")
		{
			HierData = hierData;
			// Hier_Ext_ID is taken from hierData, which therefore must not be null.
			System.Text.StringBuilder tmp = new System.Text.StringBuilder();
			tmp.Append(HierData.Hier_Ext_ID);

			Hier_Ext_ID = tmp.ToString();
			Entity_ID = entityID;
			IntEntity_ID = intEntityID;
			EntityType = redlineEntityType;
			Property = property;
			IsAttribute = isAttribute;
			ProposedValue = value;
			Comment = comment;
		}
		public void InitializeReader(MlReader reader)
		{
			Entity_ID = reader.Reader.GetAttribute("ID") ?? "";
			EntityType = RedlineEntityTypeClass.ParseString(reader.GetAttribute("type"));
		}
		/// <summary>
		/// Entity_ID and EntityType can also come as child elements besides the attributes, and the
		/// value read last is kept; WriteXml writes only the attribute forms. Any other node name
		/// returns false.
		/// </summary>
		bool IXmlReader.Import(MlReader reader, string NodeName)
		{
			if (NodeName.Equals("Hier_Ext_ID"))
			{
				Hier_Ext_ID = reader.ReadTextNodeValue(NodeName) ?? "";
			}
			else if (NodeName.Equals("Entity_ID"))
			{
				Entity_ID = reader.ReadTextNodeValue(NodeName) ?? "";
			}
			else if (NodeName.Equals("IntEntity_ID"))
			{
				IntEntity_ID = reader.ReadIntNodeValue(NodeName);
			}
			else if (NodeName.Equals("EntityType"))
			{
				EntityType = RedlineEntityTypeClass.ParseString(reader.ReadTextNodeValue(NodeName) ?? "");
			}
			else if (NodeName.Equals("Property"))
			{
				Property = reader.ReadTextNodeValue(NodeName) ?? "";
			}
			else if (NodeName.Equals("IsAttribute"))
			{
				IsAttribute = reader.ReadBooleanNodeValue(NodeName);
			}
			else if (NodeName.Equals("ProposedValue"))
			{
				// ProposedValue and Comment keep their whitespace, unlike the other text elements.
				ProposedValue = reader.ReadTextNodeValueWithWhiteSpace(NodeName) ?? "";
			}
			else if (NodeName.Equals("Comment"))
			{
				Comment = reader.ReadTextNodeValueWithWhiteSpace(NodeName) ?? "";
			}
			else
			{
				return false;
			}
			return true;
		}
		public void WriteXml(XmlWriter writer, string localName)
		{
			writer.WriteStartElement(localName);
			// Blank Entity_ID and an Unknown type are left out; on reading they return as empty and
			// the type parsed from a missing attribute.
			if (!string.IsNullOrWhiteSpace(Entity_ID))
			{
				writer.WriteAttributeString("ID", Entity_ID);
			}
			if (EntityType != eXpressCommentEntityType.Unknown)
			{
				writer.WriteAttributeString("type", RedlineEntityTypeClass.ToXmlString(EntityType));
			}
			if (!string.IsNullOrWhiteSpace(Hier_Ext_ID))
			{
				writer.WriteElementString("Hier_Ext_ID", Hier_Ext_ID);
			}
			if (IntEntity_ID != -1)
			{
				writer.WriteElementString("IntEntity_ID", IntEntity_ID.ToString());
			}
			if (!string.IsNullOrWhiteSpace(Property))
			{
				writer.WriteElementString("Property", Property);
			}
			// IsAttribute is always written, in lower case, unlike the optional elements around
			// it.
			writer.WriteElementString("IsAttribute", IsAttribute ? "true" : "false");
			// A blank proposed value or comment is omitted and reads back as empty.
			if (!string.IsNullOrWhiteSpace(ProposedValue))
			{
				writer.WriteElementString("ProposedValue", ProposedValue);
			}
			if (!string.IsNullOrWhiteSpace(Comment))
			{
				writer.WriteElementString("Comment", Comment);
			}
			writer.WriteEndElement();
		}
	}
}
