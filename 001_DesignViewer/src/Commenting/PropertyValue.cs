/*
 * Holds one named value proposed for a property, flagged as an attribute or not, and moves it in
 * and out of XML. InitializeReader takes Name and IsAttribute from the element's attributes,
 * Import takes the value and consumes the end tag, and WriteXml writes the same shape back.
 */
using EVRALIX.Xml;

using System;
using System.Xml;

namespace DesignViewer.Commenting
{
	public class PropertyValue : IXmlReaderPreProcess, IXmlReader
	{
		public bool IsAttribute { get; set; }
		public string Name { get; set; } = String.Empty;
		public string ProposedValue { get; set; } = String.Empty;

		public PropertyValue() { }
		public PropertyValue(string name, string proposedValue, bool isAttribute)
		{
			Name = name;
			ProposedValue = proposedValue;
			IsAttribute = isAttribute;
		}
		public void InitializeReader(MlReader reader)
		{
			if (reader.Reader.HasAttributes)
			{
				while (reader.Reader.MoveToNextAttribute())
				{
					string attribName = reader.Reader.Name;
					if (attribName.Equals("Name"))
					{
						Name = reader.Reader.Value;
					}
					else if (attribName.Equals("IsAttribute"))
					{
						// An IsAttribute text that cannot be parsed leaves the current flag
						// unchanged.
						if (Boolean.TryParse(reader.Reader.Value, out bool tmpBool))
						{
							IsAttribute = tmpBool;
						}
					}
				}
				// Returns the reader from the attributes to the element itself so reading of its
				// content can go on.
				reader.Reader.MoveToElement();
			}
		}
		public bool Import(MlReader reader, string NodeName)
		{
			ProposedValue = reader.Reader.Value;
			reader.Reader.ReadEndElement();
			return true;
		}

		public void WriteXml(XmlWriter writer, string localName)
		{
			writer.WriteStartElement(localName);
			if (!string.IsNullOrWhiteSpace(Name))
			{
				writer.WriteAttributeString("Name", Name);
			}
			// Only true is written, as "True". Boolean.TryParse ignores case, so it reads back,
			// and a missing attribute leaves the false default.
			if (IsAttribute)
			{
				writer.WriteAttributeString("IsAttribute", IsAttribute.ToString());
			}
			writer.WriteValue(ProposedValue);
			writer.WriteEndElement();
		}
	}
}
