using EVRALIX.DataConverters.MSWordReports.DataFields;
using EVRALIX.Xml;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

namespace EVRALIX.DataConverters.MSWordReports
{
    /// <summary>
    /// The script of a report definition: its document template items, kept in SortPosition order,
    /// saved as a "Script" element holding one "Field" element per item.
    /// </summary>
    public class ScriptItemCollection : IXmlReader, IEnumerable<ScriptItem>
    {
        private readonly List<ScriptItem> _list = new List<ScriptItem>();

        /// <summary>
        /// Adds the item at its place in SortPosition order (after items with the same position).
        /// </summary>
        public void Add(ScriptItem item)
        {
            int index = _list.FindLastIndex(i => i.SortPosition <= item.SortPosition);
            _list.Insert(index + 1, item);
        }

        /// <summary>
        /// Adds a copy of the item, so the source script is never changed through this one.
        /// </summary>
        public void AddClone(ScriptItem item)
        {
            Add((ScriptItem)item.Clone());
        }

        /// <summary>
        /// Only to be called by parent directly.
        /// </summary>
        public void ResetUpdateRequired()
        {
            foreach (ScriptItem item in _list)
                item.ResetUpdateRequired();
        }

        public bool Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("Field"))
            {
                ScriptItem item = reader.ReadClassData<ScriptItem>(NodeName);
                if (item != null)
                    Add(item);
            }
            else { return false; }
            return true;
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("Script");
            foreach (ScriptItem item in _list)
                item.WriteXml(writer);
            writer.WriteEndElement();
        }

        public IEnumerator<ScriptItem> GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _list.GetEnumerator();
        }
    }
}
