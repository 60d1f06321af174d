/*
 * Holds an ordered list of condition matches and moves it to and from XML and the binary project
 * format. Import creates a ConditionMatch for each ConditionMatch node and appends it. Read
 * expects a version, a count and then that many objects, which is the layout Write produces.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EVRALIX.Xml;
using EVRALIX.Serialization;
using EVRALIX.Enums;

namespace EVRALIX.Project.Tests.Implement
{
    public class ConditionMatchCollection : IEnumerable<ConditionMatch>, IDSISerializer, IXmlReader
    {
        private readonly List<ConditionMatch> _list = new List<ConditionMatch>();
        private static readonly Int16 FILEVER = 100;
        public Int32 Count => _list.Count;
        public ConditionMatch this[int index] => _list[index];
        public ConditionMatchCollection()
        {
            this._list = new List<ConditionMatch>();
        }
        public void Add(ConditionMatch ConditionMatch)
        {
            _list.Add(ConditionMatch);
        }
        public IEnumerator<ConditionMatch> GetEnumerator()
        {
            return ((IEnumerable<ConditionMatch>)_list).GetEnumerator();
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable)_list).GetEnumerator();
        }

        #region XML Methods
        public Boolean Import(MlReader reader, String NodeName)
        {
            // Nodes with any other name return false so the caller can handle them.
            if (NodeName == "ConditionMatch")
            {
                ConditionMatch? cm = reader.ReadClassData<ConditionMatch>(NodeName);
                if (cm != null) _list.Add(cm);
            }
            else
            {
                return false;
            }
            return true;
        }
        #endregion
        #region EVRALIXSerialization
        public void Read(ProjectReader reader)
        {
            Int16 _ver = reader.ReadInt16();
            Int32 count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                // Objects that read back as null are dropped, so Count can end up below the stored
                // count.
                if (reader.ReadObject<ConditionMatch>() is ConditionMatch conditionMatch) this._list.Add(conditionMatch);
            }
        }
        public Int32 Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            Int32 count = _list.Count;
            writer.Write(count);
            // Starts at 6 for the version (2) and count (4), then adds each object's size.
            Int32 size = 6;
                for (Int32 i = 0; i < count; i++)
                {
                    size += writer.WriteObject(_list[i]);
                }
            return size;
        }
        #endregion
    }
}
