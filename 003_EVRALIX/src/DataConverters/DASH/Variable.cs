/*
 * A key and value pair that is written as an XML "assign" element and saved to or loaded from the
 * binary project format. The binary record is a version short followed by the two strings, and
 * Write returns the number of bytes written.
 */
using EVRALIX.Serialization;
using EVRALIX.Xml;
using System.Text;
using System.Xml;

namespace EVRALIX.DataConverters.DASH
{
    public class Variable : IDSISerializer
    {
        /// <summary>
        /// Written ahead of each binary record. Read consumes it without checking it.
        /// </summary>
        static readonly short FILEVER = 100;

        public string Key { get; set; } = string.Empty;
        public string Value { get; set; } = string.Empty;

        public Variable() { }

        public Variable(string key, string value)
        {
            this.Key = key;
            this.Value = value;
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("assign");
            // Blank attributes are left out here, whereas the StringBuilder overload always writes
            // both attributes, escaped.
            if (!string.IsNullOrWhiteSpace(Key)) writer.WriteAttributeString("key", this.Key);
            if (!string.IsNullOrWhiteSpace(Value)) writer.WriteAttributeString("value", this.Value);
            writer.WriteEndElement();
        }

        public void WriteXml(System.Text.StringBuilder Xml, int depth)
        {
            Xml.Append("\r\n");
            // Each depth level adds two spaces.
            Xml.Append(new string(' ', depth * 2));
            Xml.Append(string.Format("<assign key='{0}' value='{1}'/>", System.Security.SecurityElement.Escape(Key), System.Security.SecurityElement.Escape(Value)));
        }

        public Variable Clone()
        {
            return new Variable(Key, Value);
        }

        public override bool Equals(object obj)
        {
            Variable var2 = obj as Variable;
            if (var2 == null) return false;
            if (Key != var2.Key || Value != var2.Value) return false;
            return true;
        }

        public override int GetHashCode()
        {
            int ret = 0;
            // Null and empty strings add 0. Equal pairs give equal sums, which keeps this
            // consistent with Equals.
            if (!(string.IsNullOrEmpty(Key))) ret += Key.GetHashCode();
            if (!(string.IsNullOrEmpty(Value))) ret += Value.GetHashCode();
            return ret;
        }

        #region IDSISerializer Methods
        /// <summary>
        /// Read the binary file
        /// </summary>
        /// <param name="reader"></param>
        public void Read(ProjectReader reader)
        {
            // The fields must be read in the same order Write writes them: version, Key, Value.
            reader.ReadInt16();    // version
            Key = reader.ReadString();
            Value = reader.ReadString();
        }

        /// <summary>
        /// Write the variable to the writer.
        /// </summary>
        /// <param name="writer"></param>
        /// <returns></returns>
        public int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);    // version
            // The total is the byte counts of the two strings plus 2 for the short version.
            return writer.WriteString(Key) + writer.WriteString(Value) + 2;
        }
        #endregion

    }
}
