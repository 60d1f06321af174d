/*
 * Holds one key/value parameter plus a snapshot of both strings, so HasChanged can report edits
 * made after SetOriginalValues. Key comes from an attribute through ScanAttributes and Value from
 * the reader's current node through Import. The binary form is a version number followed by Key,
 * Value and the two snapshot strings, and Read consumes them in that same order.
 */
using EVRALIX.Serialization;
using EVRALIX.Xml;
using System;
using System.Text;
using System.Xml;

namespace EVRALIX.DataConverters.DASH
{
    public class IBITParameter2 : IXmlReader, IXmlReaderScanAttributes, IDSISerializer
    {
        public string Key { get; set; } = string.Empty;
        public string Value { get; set; } = string.Empty;

        /// <summary>
        /// Version number written ahead of the strings; Read consumes it without checking it.
        /// </summary>
        private static readonly Int16 FILEVER = 100;
        private string OriginalKey = string.Empty;
        private string OriginalValue = string.Empty;

        public IBITParameter2()
        { }

        public IBITParameter2(string key, string value)
        {
            this.Key = key;
            this.Value = value;
        }

        public void SetOriginalValues()
        {
            this.OriginalKey = this.Key;
            this.OriginalValue = this.Value;
        }

        public override string ToString()
        {
            return string.Format("{0}: {1}", this.Key, this.Value);
        }

        public bool HasChanged
        {
            get
            {
                // Before any SetOriginalValues call the snapshot holds empty strings, so a
                // parameter built with a non-empty key already counts as changed.
                return (this.Key != this.OriginalKey || this.Value != this.OriginalValue);
            }
        }

        #region Read/Write
        public void ScanAttributes(string name, string value)
        {
            // The attribute name is matched ignoring case, and only the key attribute is taken
            // here; other attributes are ignored.
            if (name.ToLower() == "key") { this.Key = value; }
        }

        public bool Import(MlReader reader, string NodeName)
        {
            // Value is taken from the reader's current node value, not from an attribute.
            Value = reader.Reader.Value;
            return true;
        }
        /// <summary>
        /// The snapshot strings are copied as well, so a clone reports the same HasChanged as its
        /// source.
        /// </summary>
        private IBITParameter2(IBITParameter2 node)
        {
            this.Key = node.Key;
            this.Value = node.Value;
            this.OriginalKey = node.OriginalKey;
            this.OriginalValue = node.OriginalValue;
        }

        public IBITParameter2 Clone()
        {
            return new IBITParameter2(this);
        }
        #endregion

        #region XML
        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("parameter");
            writer.WriteAttributeString("value", this.Value);
            writer.WriteAttributeString("key", this.Key);
            writer.WriteEndElement();
        }

        public void WriteXml(StringBuilder Xml, int depth)
        {
            Xml.Append("\r\n");
            // Indents two spaces per depth level, so depth 3 gives six spaces.
            Xml.Append(new string(' ', depth * 2));
            // Key and Value are escaped, like in the XmlWriter overload.
            Xml.Append(string.Format("<parameter value='{1}' key='{0}'/>", System.Security.SecurityElement.Escape(this.Key), System.Security.SecurityElement.Escape(this.Value)));
        }
        #endregion

        #region Serialization
        void IDSISerializer.Read(ProjectReader reader)
        {
            // Discards the version; the reads must stay in the order Write emits the strings.
            _ = reader.ReadInt16();
            this.Key = reader.ReadString();
            this.Value = reader.ReadString();
            this.OriginalKey = reader.ReadString();
            this.OriginalValue = reader.ReadString();
        }

        int IDSISerializer.Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            // Returns the string sizes plus 2 for the Int16 version, so strings reporting 5, 7, 5
            // and 7 give 26.
            return writer.WriteString(this.Key) + writer.WriteString(this.Value) + writer.WriteString(this.OriginalKey) + writer.WriteString(this.OriginalValue) + 2;
        }
        #endregion
    }
}
