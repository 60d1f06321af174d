/*
 * Wraps a list of Condition objects with read-only indexed access, enumeration, and markup and
 * binary I/O. Import adds one Condition for each Condition element the reader reaches. The writers
 * wrap each condition's own output in an element named by the caller. Read and Write store a count
 * followed by each condition object.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using EVRALIX.Serialization;
using System.Collections;
using EVRALIX.Xml;

namespace EVRALIX.DataConverters.DASH.eXpressML
{
    public class ConditionCollection : IDSISerializer, IXmlReader, IEnumerable<Condition>
    {
        private readonly List<Condition> _conditions = new List<Condition>();

        public int Count { get { return _conditions.Count; } }

        public Condition this[int index]
        {
            get
            {
                // Out-of-range indexes such as -1 or Count return null instead of throwing.
                if (index < 0 || index >= this.Count) { return null; }
                return _conditions[index];
            }
        }

        public ConditionCollection()
        {
        }

        public void Add(Condition condition)
        {
            _conditions.Add(condition);
        }

        public IEnumerator<Condition> GetEnumerator()
        {
            return _conditions.GetEnumerator();
        }

        System.Collections.IEnumerator IEnumerable.GetEnumerator()
        {
            return _conditions.GetEnumerator();
        }

        public void Clear()
        {
            _conditions.Clear();
        }

        #region IXmlReader Members
        public bool Import(MlReader reader, string NodeName)
        {
            // Only elements named exactly Condition are read, through ReadClassData. Any other
            // name returns false and adds nothing.
            if (NodeName.Equals("Condition"))
            {
                _conditions.Add(reader.ReadClassData<Condition>(NodeName));
            }
            else { return false; }

            return true;
        }
        #endregion
        public void WriteDASHXml(XmlWriter writer, string NodeName)
        {
            writer.WriteStartElement(NodeName);
            foreach (Condition cond in _conditions)
            {
                cond.WriteDASHXml(writer);
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Conditions are indented one level deeper than the wrapping element named by NodeName.
        /// </summary>
        public void WriteDASHXml(StringBuilder Xml, int level, string NodeName)
        {
            string tabs = "\r\n" + new string(' ', level);
            Xml.AppendFormat("{0}<{1}>", tabs, NodeName);
            foreach (Condition cond in _conditions)
            {
                cond.WriteDASHXml(Xml, level + 1);
            }

            Xml.AppendFormat("{0}</{1}>", tabs, NodeName);
        }
        #region File IO
        private static readonly Int16 FILEVER = 100;
        public void Read(ProjectReader reader)
        {
            reader.ReadInt16();
            int count = reader.ReadInt32();

            for (int c = 0; c < count; c++)
            {
                Condition condition = reader.ReadObject<Condition>();
                // Null results are skipped, so the collection can end with fewer entries than the
                // stored count.
                if (condition != null) { _conditions.Add(condition); }
            }
        }

        public int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);

            int count = _conditions.Count;
            writer.Write(count);

            int cnt = 0;
            for (int c = 0; c < count; c++)
            {
                cnt += writer.WriteObject(_conditions[c]);
            }

            // 6 is 2 for the version plus 4 for the Int32 count.
            return cnt + 6;
        }
        #endregion
    }
}
