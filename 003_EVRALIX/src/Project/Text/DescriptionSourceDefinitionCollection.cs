/*
 * Keeps an ordered list of DescriptionSourceDefinition objects. Import fills it from XML one child
 * node at a time, and WriteXml writes it back inside a single wrapping element. AddNew hands out
 * an ID one above the highest in use, while the removal methods work by reference or by position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using EVRALIX.Xml;
using System.Collections;

namespace EVRALIX.Project.Text
{
    public class DescriptionSourceDefinitionCollection : IXmlReader, IEnumerable<DescriptionSourceDefinition>
    {
        private List<DescriptionSourceDefinition> _list;

        public DescriptionSourceDefinitionCollection()
        {
            this._list = new List<DescriptionSourceDefinition>();
        }

        /// <summary>
        /// Example: with IDs 0, 4 and 2 the loop ends at 5, and an empty list gives 0. Gaps left by
        /// removals are not reused, and imported IDs are not checked for duplicates.
        /// </summary>
        public DescriptionSourceDefinition AddNew()
        {
            int newID = 0;
            foreach (DescriptionSourceDefinition definition in _list)
            {
                if (definition.ID >= newID)
                {
                    newID = definition.ID + 1;
                }
            }

            DescriptionSourceDefinition newDefinition = new DescriptionSourceDefinition { ID = newID };
            _list.Add(newDefinition);
            return newDefinition;
        }

        public bool Remove(DescriptionSourceDefinition definition)
        {
            int index = _list.Count;
            // Searches from the end and removes only the first reference match it meets, so an
            // object added twice loses its later copy.
            while (--index >= 0)
            {
                if (ReferenceEquals(_list[index], definition))
                {
                    _list.RemoveAt(index);
                    return true;
                }
            }

            return false;
        }

        public void RemoveAt(int index)
        {
            if (index < 0 || index >= _list.Count)
            {
                throw new ArgumentOutOfRangeException("index", String.Format("this index [{0}] is out of range of the collection.", index));
            }

            _list.RemoveAt(index);
        }

        public virtual bool Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("DescriptionSourceDefinition"))
            {
                DescriptionSourceDefinition entry = reader.ReadClassData<DescriptionSourceDefinition>(NodeName);
                // A definition the reader could not build is dropped instead of being stored as
                // null.
                if (entry != null)
                {
                    _list.Add(entry);
                }
            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Entries are written in list order, which Import restores when the file is read back.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("DescriptionSourceDefinitionCollection");
            foreach (DescriptionSourceDefinition entry in _list)
            {
                entry.WriteXml(writer);
            }
            writer.WriteEndElement();
        }


        public IEnumerator<DescriptionSourceDefinition> GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        IEnumerator<DescriptionSourceDefinition> IEnumerable<DescriptionSourceDefinition>.GetEnumerator()
        {
            return _list.GetEnumerator();
        }
    }
}
