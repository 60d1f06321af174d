/*
 * Keeps an ordered list of parameters being edited, plus a cloned snapshot of that list, and
 * reports HasChanged by comparing the two position by position. Parameters enter from XML node by
 * node through ReadOriginalValues, or from the binary stream through Read. SetOriginalValues must
 * run after loading for the snapshot to match the list. Output is either a wrapper element around
 * each parameter's own element, or a binary block holding the version, the current list and then
 * the snapshot list.
 */
using EVRALIX.Xml;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Runtime.InteropServices;
using EVRALIX.Serialization;

namespace EVRALIX.DataConverters.DASH
{
    public class IBITParameter2Collection : IEnumerable<IBITParameter2>, IDSISerializer
    {
        /// <summary>
        /// Version number written first by Write and skipped by Read.
        /// </summary>
        private static readonly Int16 FILEVER = 100;
        private readonly List<IBITParameter2> _list = new List<IBITParameter2>();
        private readonly List<IBITParameter2> OriginalParameters = new List<IBITParameter2>(); //List of parameters read from file and is not edited. If the parameter list is edited then this is the parameters that were read from the file.

        #region Constructors
        public IBITParameter2Collection()
        {
        }

        public IBITParameter2Collection(IBITParameter2Collection parameters)
        {
            // ToList makes a new list holding the same parameter objects, so an edit to an item
            // shows in both collections. The snapshot starts empty, so a copy of a non-empty
            // collection reports HasChanged until SetOriginalValues is called.
            this._list = parameters.ToList();
        }
        #endregion

        public void Clear()
        {
            this._list.Clear();
        }

        /// <summary>
        /// Add a parameter to the parameter list
        /// </summary>
        /// <param name="parameter"></param>
        public void Add(IBITParameter2 parameter)
        {
            this._list.Add(parameter);
        }

        #region IEnumerator
        public IEnumerator<IBITParameter2> GetEnumerator()
        {
            return this._list.GetEnumerator();
        }
        #endregion

        #region Read_Write
        public void SetOriginalValues()
        {
            // Each entry is cloned, so later edits to items in the list leave the snapshot
            // unchanged.
            this.OriginalParameters.Clear();
            foreach(IBITParameter2 p in this._list)
            {
                this.OriginalParameters.Add(p.Clone());
            }
        }
        public bool ReadOriginalValues(MlReader reader, string NodeName)
        {
            // The node name must equal Parameter exactly, case included. Any other name returns
            // false so the caller can handle that node.
            if (NodeName.Equals("Parameter"))
            {
                var param = reader.ReadClassData<IBITParameter2>(NodeName);
                // A parameter with an empty or whitespace key is dropped, but the node still
                // counts as handled.
                if (!string.IsNullOrWhiteSpace(param.Key))
                {
                    this._list.Add(param);
                }
            }
            else
            {
                return false;
            }
            return true;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this._list.GetEnumerator();
        }
        #endregion

        public bool HasChanged
        {
            get
            {
                // A different length, for example after an Add, counts as a change without
                // comparing contents.
                if (this._list.Count != OriginalParameters.Count) return true;

                // Position matters: [a, b] compared against a snapshot [b, a] counts as changed.
                for( int i = this._list.Count - 1; i >= 0; i--)
                {
                    // IBITParameter2 does not override Equals and the snapshot holds clones, so
                    // each pair is compared by key and value.
                    if (this._list[i].Key != this.OriginalParameters[i].Key || this._list[i].Value != this.OriginalParameters[i].Value) return true;
                }
                return false;
            }
        }

        #region Properties
        public bool HasParameters
        {
            get
            {
                return this._list.Count > 0;
            }
        }

        public int Count
        {
            get
            {
                return _list.Count;
            }
        }
        #endregion

        #region XML
        public void WriteXml(XmlWriter writer, string nodeName)
        {
            writer.WriteStartElement(nodeName);
            foreach (var p in this._list)
            {
                p.WriteXml(writer);
            }
            writer.WriteEndElement();
        }

        public void WriteXml(StringBuilder Xml, string nodeName, int level)
        {
            // The wrapper indents by level spaces, while each child indents by (level + 1) * 2. At
            // level 1 the tags follow one space and the parameters follow four.
            string lead = "\r\n" + new string(' ', level);
            Xml.AppendFormat("{0}<{1}>", lead, nodeName);
            foreach (var p in this._list) p.WriteXml(Xml, level + 1);
            Xml.AppendFormat("{0}</{1}>", lead, nodeName);
        }
        #endregion

        #region Serialize
        public void Read(ProjectReader reader)
        {
            // The version is read and discarded.
            _ = reader.ReadInt16();

            // read editable parameters
            Int32 fileParamCount = reader.ReadInt32();
            // Entries are appended to whatever the list already holds. A null from ReadObject is
            // skipped, so the list can end up shorter than the stored count.
            for (int i = 0; i < fileParamCount; ++i)
            {
                IBITParameter2 newParam = reader.ReadObject<IBITParameter2>();
                if (newParam != null)
                    _list.Add(newParam);
            }

            // read orginal values
            fileParamCount = reader.ReadInt32();
            // The snapshot section follows the current list, matching the order in which Write
            // stored them.
            for (int i = 0; i < fileParamCount; ++i)
            {
                IBITParameter2 newParam = reader.ReadObject<IBITParameter2>();
                if (newParam != null)
                    OriginalParameters.Add(newParam);
            }
        }

        public int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);

            // save editable parameters
            int paramCount = this._list.Count;
            writer.Write(paramCount);
            int size = 0;
            for (int i = 0; i < paramCount; ++i)
            {
                size += writer.WriteObject(this._list[i]);
            }

            // save original input file list
            paramCount = this.OriginalParameters.Count;
            writer.Write(paramCount);
            for (int i = 0; i < paramCount; ++i)
            {
                size += writer.WriteObject(this.OriginalParameters[i]);
            }

            // Adds the Int16 version and the two Int32 counts. Object writes returning 20, 24 and
            // 20 give 64 + 10 = 74.
            return size + sizeof(Int16) + sizeof(Int32) + sizeof(Int32);
        }
        #endregion
    }
}
