/*
 * Collects RevisionDetails entries read from XML and writes them back. Import is called with each
 * child node name and claims only RevisionDetails nodes, parsing each into a new entry appended in
 * document order. WriteXml then emits every entry in that same order.
 */
using CommunityToolkit.Mvvm.Messaging;
using EVRALIX.Xml;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace EVRALIX.Project.TRD
{
    public class RevisionDetailsCollection : IXmlReader, IXmlWrite
    {
        private List<RevisionDetails> _list;
        public int Count { get { return _list.Count; } }
        public RevisionDetails? this[int index]
        {
            get
            {
                // Out-of-range indexes, including negatives, yield null instead of throwing.
                if (index < 0 || index >= _list.Count) return null;
                return _list[index];
            }
        }

        public RevisionDetailsCollection()
        {
            _list = new List<RevisionDetails>();
        }

        public bool Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("RevisionDetails"))
            {
                RevisionDetails? val = reader.ReadClassData<RevisionDetails>(NodeName);
                if (val != null)
                {
                    _list.Add(val);
                }
                // The node counts as handled even when parsing yields no entry, in which case
                // nothing is added.
                return true;
            }
            return false;
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("RevisionDetails");
            foreach (RevisionDetails detail in _list)
            {
                detail.WriteXml(writer);
            }
            writer.WriteEndElement();
        }


    }
}
