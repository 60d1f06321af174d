/*
 * Holds an ordered list of DASH_Subfunction entries. The list is filled from XML one node at a
 * time, written back as one wrapping element, or replaced wholesale from another collection.
 * Import is the read path, and it turns only node_list elements into entries. All lookups and
 * enumeration walk the same private list, which keeps insertion order and allows duplicate names.
 */
using EVRALIX.DataConverters.DASH.eXpressML;
using EVRALIX.Xml;
using System.Collections;
using System.IO.Compression;
using System.Xml;

namespace EVRALIX.DataConverters.DASH
{
    public class DASHGlobalSubfunctionCollection2 : IXmlReader, IEnumerable<DASH_Subfunction>
    {
        public DASHConverter2? Converter { get; private set; } = null;
        public int Count { get { return _list.Count; } }
        private readonly List<DASH_Subfunction> _list = new List<DASH_Subfunction>();
        public DASH_Subfunction this[int index] { get { return _list[index]; } }
        public DASHGlobalSubfunctionCollection2() { }
        /// <summary>
        /// Does a linear scan with an ordinal, case-sensitive comparison of FunctionName.
        /// </summary>
        public bool Contains(string functionName)
        {
            foreach (DASH_Subfunction subFunc in _list)
            {
                if (subFunc.FunctionName.Equals(functionName))
                {
                    return true;
                }
            }
            return false;
        }

        public void Add(DASH_Subfunction subfunction)
        {
            _list.Add(subfunction);
        }

        /// <summary>
        /// Returns false for any other node name, so the caller knows the node was not consumed.
        /// Returns true for node_list even when deserialization yields null and nothing is added.
        /// </summary>
        public bool Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("node_list"))
            {
                // The FunctionName attribute is read before the element body and is used only as a
                // fallback when the deserialized entry has a blank name.
                string fName = reader.ReadAttributeTextValue("FunctionName");

                DASH_Subfunction? gsf = reader.ReadClassData<DASH_Subfunction>(NodeName);
                if (gsf != null)
                {
                    if (string.IsNullOrWhiteSpace(gsf.FunctionName) && !string.IsNullOrWhiteSpace(fName))
                        gsf.FunctionName = fName;
                    // A blank Prefix is copied from the first shape when that shape is a
                    // StartNode. An empty Shapes list leaves Prefix blank.
                    if (string.IsNullOrWhiteSpace(gsf.Prefix) && gsf.Shapes.Count > 0 && gsf.Shapes[0] is StartNode)
                    {
                        StartNode? sn = gsf.Shapes[0] as StartNode;
                        if (sn != null)
                            gsf.Prefix = sn.Prefix;
                    }
                    _list.Add(gsf);
                }
            }
            else
                return false;
            return true;
        }
        public void Clear()
        {
            _list.Clear();
        }

        public IEnumerator<DASH_Subfunction> GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        /// <summary>
        /// An empty list still writes an empty element named localName.
        /// </summary>
        public void WriteXml(XmlWriter writer, string localName)
        {
            writer.WriteStartElement(localName);
            foreach (DASH_Subfunction sf in _list)
            {
                sf.WriteDASHXml(writer);
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Replaces the current contents with Clone() of each entry from the other collection, kept
        /// in its order.
        /// </summary>
        public void Update(DASHGlobalSubfunctionCollection2 subfunctions)
        {
            _list.Clear();
            foreach (DASH_Subfunction sf in subfunctions)
            {
                _list.Add(sf.Clone());
            }
        }
    }
}
