/*
 * Describes one proposed change to a design field: the current and new value, the field's type,
 * tag and name, and whether the current value must match. InitializeReader reads the field
 * attributes from XML, and Import reads the CurrentValue and NewValue child elements. WriteXml
 * writes the change back in its own shape, and WriteeXpressMLXml writes it while also turning the
 * function IDs of an ActiveFctns ID list into the design's eXpressID values. Label gives the text
 * shown for the change.
 */
using EVRALIX.Xml;

using System;
using System.Linq;
using System.Text;
using System.Xml;

namespace DesignViewer.Commenting
{
	public class ProposedValue : IXmlReaderPreProcess, IXmlReader
	{
		public string CurrentValue { get; set; } = "";
		public string NewValue { get; set; } = "";
		public FieldType FieldType { get; set; }
		public string FieldTag { get; set; } = "";
		public string FieldName { get; set; } = "";
		public bool MustMatch { get; set; }

		public string Label
		{
			get
			{
				// Property changes get a sentence; for example, FieldName "Width" and NewValue
				// "10" give "Change Width property to 10". Other types show the name, else the
				// tag, else "Value".
				switch (FieldType)
				{
					case FieldType.Property:
						return "Change " + FieldName + " property to " + NewValue;
					default:
						if (!string.IsNullOrWhiteSpace(FieldName))
						{
							return FieldName;
						}
						if (!string.IsNullOrWhiteSpace(FieldTag))
						{
							return FieldTag;
						}
						return "Value";
				}
			}
		}
		public ProposedValue() { }
		public ProposedValue(string currentValue, string newValue, FieldType fieldType, string fieldTag, string fieldName)
		{
			CurrentValue = currentValue;
			NewValue = newValue;
			FieldType = fieldType;
			FieldTag = fieldTag;
			FieldName = fieldName;
		}
		public void InitializeReader(MlReader reader)
		{
			if (reader.Reader.HasAttributes)
			{
				while (reader.Reader.MoveToNextAttribute())
				{
					string attribName = reader.Reader.Name;
					if (attribName.Equals("field_type"))
					{
						// A field_type text that matches no known type leaves FieldType as it was.
						if (FieldTypeClass.TryParseString(reader.Reader.Value, out FieldType tmpField))
						{
							FieldType = tmpField;
						}
					}
					else if (attribName.Equals("field_tag"))
					{
						FieldTag = reader.Reader.Value;
					}
					else if (attribName.Equals("field_name"))
					{
						FieldName = reader.Reader.Value;
					}
				}
				reader.Reader.MoveToElement();
			}
		}
		public bool Import(MlReader reader, string NodeName)
		{
			if (NodeName.Equals("CurrentValue"))
			{
				if (reader.Reader.HasAttributes)
				{
					// A missing, empty or unparsable must_match leaves MustMatch unchanged.
					string currentValueAttrib = reader.Reader.GetAttribute("must_match") ?? "";

					if (!string.IsNullOrEmpty(currentValueAttrib) && bool.TryParse(currentValueAttrib, out bool tmpBool))
					{
						MustMatch = tmpBool;
					}
				}
				CurrentValue = reader.ReadTextNodeValue(NodeName) ?? "";
			}
			else if (NodeName.Equals("NewValue"))
			{
				NewValue = reader.ReadTextNodeValue(NodeName) ?? "";
			}
			else
			{
				// Any other child element is not read here and is reported as not handled.
				return false;
			}
			return true;
		}
		public void WriteXml(XmlWriter writer)
		{
			writer.WriteStartElement("ProposedValue");
			// An Unknown type, a blank tag, a blank name and a blank current value are left out;
			// NewValue is always written, even when empty.
			if (FieldType != FieldType.Unknown)
			{
				writer.WriteAttributeString("field_type", FieldType.ToXmlString());
			}
			if (!string.IsNullOrWhiteSpace(FieldTag))
			{
				writer.WriteAttributeString("field_tag", FieldTag);
			}
			if (!string.IsNullOrWhiteSpace(FieldName))
			{
				writer.WriteAttributeString("field_name", FieldName);
			}
			if (!string.IsNullOrWhiteSpace(CurrentValue))
			{
				writer.WriteElementString("CurrentValue", CurrentValue);
			}
			writer.WriteElementString("NewValue", NewValue);

			writer.WriteEndElement();
		}

		public void WriteeXpressMLXml(XmlWriter writer, EVRALIX.Project.ProjectData design)
		{
			writer.WriteStartElement("ProposedValue");
			if (FieldType != FieldType.Unknown)
			{
				writer.WriteAttributeString("field_type", FieldType.ToXmlString());
			}
			if (!string.IsNullOrWhiteSpace(FieldTag))
			{
				writer.WriteAttributeString("field_tag", FieldTag);
			}
			// Here the name is written only when the tag is blank.
			if (string.IsNullOrWhiteSpace(FieldTag) && !string.IsNullOrWhiteSpace(FieldName))
			{
				writer.WriteAttributeString("field_name", FieldName);
			}
			string currentXValue = CurrentValue, newXValue = NewValue;
			if (FieldType == FieldType.IDList)
			{
				StringBuilder xIdCsv = new StringBuilder();
				// Only the ActiveFctns ID list is translated; every other value, IDList or not,
				// passes through unchanged. Each comma-separated entry is trimmed and parsed as a
				// function ID, and entries that are not integers or match no function in the
				// design are dropped. For example, "3, x ,7" yields the eXpressID values of
				// functions 3 and 7 joined by a comma, or an empty string if neither exists.
				if (FieldName == "ActiveFctns")
				{
					var newParsedIds = NewValue.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(id => id.Trim()).ToArray();

					foreach (string newId in newParsedIds)
					{
						if (int.TryParse(newId, out int functionID))
						{
							EVRALIX.Project.Design.Function? tmpFunction = design.Functions.FirstOrDefault(f => f.ID == functionID);
							if (tmpFunction != null)
							{
								if (xIdCsv.Length > 0)
								{
									xIdCsv.Append(',');
								}
								xIdCsv.Append(tmpFunction.eXpressID);
							}
						}
					}
					newXValue = xIdCsv.ToString();

					var currParsedIds = CurrentValue.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(id => id.Trim()).ToArray();
					// The builder is reused, so it must be emptied before the current list is
					// built.
					xIdCsv.Clear();
					foreach (string currId in currParsedIds)
					{
						if (int.TryParse(currId, out int functionID))
						{
							EVRALIX.Project.Design.Function? tmpFunction = design.Functions.FirstOrDefault(f => f.ID == functionID);
							if (tmpFunction != null)
							{
								if (xIdCsv.Length > 0)
								{
									xIdCsv.Append(',');
								}
								xIdCsv.Append(tmpFunction.eXpressID);
							}
						}
					}
					currentXValue = xIdCsv.ToString();
				}
			}

			// With MustMatch set, the CurrentValue element is written even when empty, so the
			// must_match flag is kept; otherwise a blank current value is left out.
			if (MustMatch)
			{
				writer.WriteStartElement("CurrentValue");
				writer.WriteAttributeString("must_match", "true");
				if (!string.IsNullOrWhiteSpace(currentXValue))
				{
					writer.WriteValue(currentXValue);
				}
				writer.WriteEndElement();
			}
			else if (!string.IsNullOrWhiteSpace(currentXValue))
			{
				writer.WriteElementString("CurrentValue", currentXValue);
			}
			writer.WriteElementString("NewValue", newXValue);

			writer.WriteEndElement();
		}
	}
}
