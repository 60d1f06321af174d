/*
 * Keeps system conditions in a list that can be sorted by ID and searched by binary search, and
 * saves it to and from the binary project format. Add appends without ordering, so Sort must run
 * after additions before Find can be relied on. Import handles no XML node names, so XML input
 * adds nothing here.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using EVRALIX.Xml;
using EVRALIX.Enums;
using EVRALIX.Serialization;

namespace EVRALIX.Project.Tests.Implement
{
    public class SystemConditionCollection : IEnumerable<SystemCondition>, IDSISerializer, IXmlReader
    {
        private readonly List<SystemCondition> _list = [];
        private static readonly Int16 FILEVER = 100;

        public Int32 Count => _list.Count;
        public SystemCondition this[int index] => _list[index];

        #region XML Support
        public Boolean Import(MlReader reader, String NodeName)
        {
            return false;
        }
        #endregion

        #region EVRALIXSerialization
        public void Read(ProjectReader reader)
        {
            Int16 _ver = reader.ReadInt16();
            // Null objects are skipped, so Count may be lower than the stored count.
            Int32 count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                SystemCondition? sc= reader.ReadObject<SystemCondition>();
                if (sc != null) _list.Add(sc);
            }
        }
        public Int32 Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            Int32 count = _list.Count;
            writer.Write(count);
            Int32 size = 0;
            for (Int32 i = 0; i < count; i++)
            {
                size += writer.WriteObject(_list[i]);
            }
            return size;
        }
        #endregion

        public SystemConditionCollection()
        {
        }
        /// <summary>
        /// Lower-bound binary search: with IDs 2, 5, 9 and ID 6, min rises to 2 and max falls to 2,
        /// then 9 differs from 6 so null is returned; with duplicate IDs the first is found.
        /// </summary>
        public SystemCondition? Find(int ID)
        {
            var min = 0;
            var max = Count;
            while (min != max)
            {
                var mid = min + (max - min) / 2;
                if (this[mid].ID < ID)
                    min = mid + 1;
                else
                    max = mid;
            }
            if (min < Count && this[min].ID == ID)
            {
                return this[min];
            }
            else
            {
                return null;
            }

        }
        public void Add(SystemCondition SystemCondition)
        {
            _list.Add(SystemCondition);
        }

        public IEnumerator<SystemCondition> GetEnumerator()
        {
            return ((IEnumerable<SystemCondition>)_list).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable)_list).GetEnumerator();
        }
        /// <summary>
        /// Orders by ascending ID, the order Find requires.
        /// </summary>
        public void Sort()
        {
            _list.Sort((s1, s2) => { return s1.ID.CompareTo(s2.ID); });
        }
    }
}
