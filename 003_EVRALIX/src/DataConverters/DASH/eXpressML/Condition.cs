/*
 * Represents one test in a condition list: a key, an operator, a comparison value and an optional
 * bit mask. It is filled from markup by ScanAttributes (attributes) and Import (element text),
 * written back by two parallel writers, and persisted in binary through Read and Write. Both
 * writers omit field_path for EXPRESSION, value for EXISTS, and any attribute whose text is blank
 * or whitespace. ToString renders a readable form of the same test.
 */
using System;
using System.Text;
using System.Xml;
using EVRALIX.Serialization;

using EVRALIX.Xml;

namespace EVRALIX.DataConverters.DASH.eXpressML
{
    public class Condition : IDSISerializer, IXmlReader, IXmlReaderScanAttributes
    {
        public string Key { get; set; } = string.Empty;
        public ConditionOperator Operator { get; set; }
        public string Value { get; set; } = string.Empty;
        public string Mask { get; set; } = string.Empty;

        public Condition()
        {
        }

        public Condition(ConditionOperator @operator, string key, string value, string mask)
        { 
            Operator = @operator;
            Key = key;
            Value = value;
            Mask = mask;
        }

        #region IXmlReader
        public void ScanAttributes(string name, string value)
        {
            // Attribute names compare case-sensitively; any other name is ignored.
            if (name.Equals("operator"))
            {
                this.Operator = ConditionOperatorClass.Parse(value);
            }
            else if (name.Equals("key"))
            {
                Key = value;
            }
            else if (name.Equals("bit_mask"))
            {
                Mask = value;
            }
        }

        public bool Import(MlReader reader, string NodeName)
        {
            // The element's text becomes the comparison value.
            this.Value = reader.Reader.Value;
            return true;
        }
        #endregion

        public void WriteDASHXml(XmlWriter writer)
        {
            writer.WriteStartElement("Condition");
            writer.WriteAttributeString("type", ConditionOperatorClass.ToXmlString(this.Operator));
            // For EXPRESSION the whole test is held in Value, so no key is written. A key made
            // only of spaces is dropped as well.
            if (!string.IsNullOrWhiteSpace(this.Key) && this.Operator != ConditionOperator.EXPRESSION)
            {
                writer.WriteAttributeString("field_path", this.Key);
            }
            if (!string.IsNullOrWhiteSpace(this.Mask))
            {
                writer.WriteAttributeString("mask", this.Mask);
            }
            // EXISTS tests only the key, so no value is written.
            if (!string.IsNullOrWhiteSpace(this.Value) && this.Operator != ConditionOperator.EXISTS)
            {
                writer.WriteAttributeString("value", this.Value);
            }
            writer.WriteEndElement(); 
        }

        public void WriteDASHXml(StringBuilder Xml, int level)
        {
            string tabs = "\r\n" + new string(' ', level);
            Xml.AppendFormat("{0}<condition", tabs);
            Xml.AppendFormat(" type='{0}'", ConditionOperatorClass.ToXmlString(this.Operator));
            if (!string.IsNullOrWhiteSpace(this.Key) && this.Operator != ConditionOperator.EXPRESSION)
            {
                // Each text value is escaped so quotes or markup characters do not break the
                // single-quoted attribute.
                Xml.AppendFormat(" field_path='{0}'", System.Security.SecurityElement.Escape(Key)); 
            }
            if (!string.IsNullOrWhiteSpace(this.Mask))
            { 
                Xml.AppendFormat(" mask='{0}'", System.Security.SecurityElement.Escape(this.Mask)); 
            }
            if (!string.IsNullOrWhiteSpace(this.Value) && this.Operator != ConditionOperator.EXISTS)
            { 
                Xml.AppendFormat(" value='{0}'", System.Security.SecurityElement.Escape(this.Value)); 
            }
            Xml.AppendFormat("/>");
        }
        #region File IO
        private static readonly short FILEVER = 100;
        public void Read(ProjectReader reader)
        {
            // Reads in Write's order: version, operator byte, key, mask, value.
            reader.ReadInt16();

            this.Operator = (ConditionOperator)reader.ReadByte();
            Key = reader.ReadString();
            Mask = reader.ReadString();
            this.Value = reader.ReadString();
        }

        public int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            writer.Write((byte)this.Operator);

            // 3 counts the Int16 version and the operator byte.
            return writer.WriteString(Key) + 
                   writer.WriteString(Mask) +
                   writer.WriteString(this.Value) + 3;
        }

        private Condition(Condition condition)
        {
            this.Operator = condition.Operator;
            Key = condition.Key;
            Mask = condition.Mask;
            this.Value = condition.Value;
        }

        public Condition Clone()
        {
            return new Condition(this);
        }

        /// <summary>
        /// Maps the operator to a symbol. EQ with key speed and value 1 gives 'speed = 1'; adding
        /// mask 4 gives 'speed &amp; 4 = 1'. EXISTS returns 'speed EXISTS', EXPRESSION returns
        /// Value alone, and an unlisted operator shows '??'.
        /// </summary>
        public override string ToString()
        {
            string symbol = string.Empty;
            switch (this.Operator)
            {
                case ConditionOperator.EQ:
                    symbol = "="; break;
                case ConditionOperator.LT:
                    symbol = "<"; break;
                case ConditionOperator.GT:
                    symbol = ">"; break;
                case ConditionOperator.LE:
                    symbol = "<="; break;
                case ConditionOperator.GE:
                    symbol = ">="; break;
                case ConditionOperator.NE:
                    symbol = "!="; break;
                case ConditionOperator.EXISTS:
                    return Key + " EXISTS";
                case ConditionOperator.EXPRESSION:
                    return Value;
                default:
                    symbol = "??"; break;
            }

            if (string.IsNullOrWhiteSpace(Mask))
            {
                return string.Format("{0} {1} {2}", Key, symbol, this.Value);
            }

            return string.Format("{0} & {1} {2} {3}", Key, Mask, symbol, this.Value);
        }
        #endregion
    }
}
