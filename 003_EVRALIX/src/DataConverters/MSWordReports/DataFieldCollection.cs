using EVRALIX.DataConverters.MSWordReports.Enums;
using EVRALIX.Xml;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace EVRALIX.DataConverters.MSWordReports
{
    /// <summary>
    /// Collection of data fields, kept sorted by the hash code of the field name for lookups
    /// and sorted by name for enumeration and display.
    /// </summary>
    public class DataFieldCollection : IXmlReader, IEnumerable<DataField>, IDisposable
    {
        #region Fields
        private bool updateRequired = false;
        #endregion // Fields

        #region Events

        public event EventHandler UpdateStateChanged;
        private void OnUpdateStateChanged(EventArgs e)
        {
            UpdateStateChanged?.Invoke(this, e);
        }
        #endregion // Events

        #region Properties
        public bool UpdateRequired
        {
            get { return updateRequired; }
            set
            {
                updateRequired = value;
                OnUpdateStateChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Only to be called by parent directly.
        /// </summary>
        public void ResetUpdateRequired()
        {
            updateRequired = false;
            int count = _hashList.Count;
            while (--count >= 0)
            {
                _hashList[count].ResetUpdateRequired();
            }
        }
        #endregion // Properties

        #region Fields

        /// <summary>
        /// List used for efficiently finding a field by name, stored in hashcode sorted order. 
        /// This is an internal list to this collection and is never passed to the caller.
        /// </summary>
        private readonly List<DataField> _hashList = new List<DataField>(); // sorted list

        /// <summary>
        /// List of the fields that is always sorted by name for display purposes.
        /// </summary>
        private readonly List<DataField> _NameList = new List<DataField>();   // sorted list

        #endregion // Fields
        #region Methods
        /// <summary>
        /// Creates a new, empty field collection
        /// </summary>
        public DataFieldCollection()
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (UpdateStateChanged != null)
                {
                    foreach (EventHandler del in UpdateStateChanged.GetInvocationList().Cast<EventHandler>())
                    {
                        UpdateStateChanged -= del;
                    }
                }
                foreach (DataField item in _hashList)
                {
                    item.Dispose();
                }
                _hashList.Clear();
                _NameList.Clear();
            }
        }

        /// <summary>
        /// Access a field by its index in name order
        /// </summary>
        public DataField this[int index]
        {
            get
            {
                return _NameList[index];
            }
        }

        /// <summary>
        /// Add a field to the collection and maintain both lists.
        /// </summary>
        /// <param name="field">The field to add</param>
        /// <returns>The existing field if one matches, otherwise the added field</returns>
        public DataField Add(DataField field)
        {
            // Lower-bound binary search on _hashList: min ends at the first index whose hash is >=
            // the new hash, or at Count. With hashes [3, 7, 7, 12], a hash of 7 gives min = 1, a
            // hash of 9 gives min = 3 and a hash of 20 gives min = 4 = max.
            int min = 0;
            int mid;
            // _NameList is used for the count because both lists always hold the same fields.
            int max = _NameList.Count;
            int smax = max;
            int HashCode = field.HashCode;
            while (min < smax)
            {
                mid = min + (smax - min) / 2;
                if (_hashList[mid].HashCode < HashCode)
                    min = mid + 1;
                else
                    smax = mid;
            }
            // min < max only proves that some stored hash is >= the target. Equality is checked
            // next.
            if (min < max) // we found the field, existig field below lower bounds.
            {
                if (_hashList[min].HashCode == HashCode)
                {
                    // When a stored field is returned, nothing is inserted and the caller receives
                    // that stored instance, not its argument.
                    DataField foundLower = this.TestField(min, field);
                    if (foundLower != null) // the exact same field is setup so return the existing condition
                    {
                        return foundLower;
                    }

                    // the condition is found in the middle of the range so test above and below to see if it exists:
                    int index = min - 1;
                    while (index >= 0 && _hashList[index].HashCode == HashCode)
                    {
                        foundLower = TestField(index--, field);
                        if (foundLower != null) // the exact same field is setup so return the existing condition
                        {
                            return foundLower;
                        }
                    }

                    index = min + 1;
                    while (index < max && _hashList[index].HashCode == HashCode)
                    {
                        foundLower = TestField(index++, field);
                        if (foundLower != null) // the exact same field is setup so return the existing condition
                        {
                            return foundLower;
                        }
                    }
                }
            }

            // min == max means the hash is above every stored hash, or the list is empty, so the
            // field goes at the end.
            if (min == max)
            {
                _hashList.Add(field);
            }
            else
            {
                _hashList.Insert(min, field);
            }

            // _NameList is appended out of order and then re-sorted. Sort also puts back in hash
            // order any field renamed since it was added. Each Add costs a full O(n log n) sort.
            _NameList.Add(field);
            Sort();
            return field;
        }

        /// <summary>
        /// Find the field in the collection
        /// </summary>
        /// <param name="name">The name of the field</param>
        /// <returns>The field if found, otherwise null</returns>
        public DataField Find(string name)
        {
            // Uses the same lower-bound search as Add. A matching hash only marks a candidate,
            // since different names can share a hash, so names are compared. Returns null when no
            // name matches, including on an empty collection.
            int min = 0;
            int mid;
            int max = _NameList.Count;
            int smax = max;
            // On .NET 8, string.GetHashCode is randomised per process. Hash order is therefore
            // only meaningful within one run and is never saved. A null name throws here.
            int foundHashCode = name.GetHashCode();
            while (min < smax)
            {
                mid = min + (smax - min) / 2;
                if (_hashList[mid].HashCode < foundHashCode)
                    min = mid + 1;
                else
                    smax = mid;
            }
            if (min < max) // we found the field, existig field below lower bounds.
            {
                if (_hashList[min].HashCode == foundHashCode)
                {
                    if (_hashList[min].Name == name)
                    {
                        return _hashList[min];
                    }

                    // the field is found in the middle of the range so test above and below to see if it exists:
                    int index = min - 1;
                    while (index >= 0 && _hashList[index].HashCode == foundHashCode)
                    {
                        if (_hashList[index].Name == name)
                        {
                            return _hashList[index];
                        }
                        --index;
                    }

                    index = min + 1;
                    while (index < max && _hashList[index].HashCode == foundHashCode)
                    {
                        if (_hashList[index].Name == name)
                        {
                            return _hashList[index];
                        }
                        ++index;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Find the field in the collection and remove it
        /// </summary>
        /// <param name="name">The name of the field</param>
        /// <returns>The removed field if found, otherwise null</returns>
        public DataField? FindAndRemove(string name)
        {
            // Removes the match from both lists so they stay the same size. The removed field is
            // not disposed; the caller owns it from here on.
            int min = 0;
            int mid;
            int max = _NameList.Count;
            int smax = max;
            int foundHashCode = name.GetHashCode();
            while (min < smax)
            {
                mid = min + (smax - min) / 2;
                if (_hashList[mid].HashCode < foundHashCode)
                    min = mid + 1;
                else
                    smax = mid;
            }
            if (min < max) // we found the field, existig field below lower bounds.
            {
                if (_hashList[min].HashCode == foundHashCode)
                {
                    DataField found;

                    if (_hashList[min].Name == name)
                    {
                        found = _hashList[min];
                        _hashList.RemoveAt(min);
                        _NameList.Remove(found);
                        return found;
                    }

                    // the field is found in the middle of the range so test above and below to see if it exists:
                    int index = min - 1;
                    while (index >= 0 && _hashList[index].HashCode == foundHashCode)
                    {
                        if (_hashList[index].Name == name)
                        {
                            found = _hashList[index];
                            _hashList.RemoveAt(index);
                            _NameList.Remove(found);
                            return found;
                        }
                        --index;
                    }

                    index = min + 1;
                    while (index < max && _hashList[index].HashCode == foundHashCode)
                    {
                        if (_hashList[index].Name == name)
                        {
                            found = _hashList[index];
                            _hashList.RemoveAt(index);
                            _NameList.Remove(found);
                            return found;
                        }
                        ++index;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Tests whether the field at the given index matches the specified field.
        /// </summary>
        /// <param name="index">The zero based index in _hashList</param>
        /// <param name="field">The field to test against</param>
        /// <returns>The existing field if it matches, else null</returns>
        private DataField TestField(int index, DataField field)
        {
            DataField foundField = _hashList[index];
            // The same instance is already stored, so adding it again returns it and does not
            // duplicate it.
            if (ReferenceEquals(foundField, field)) // if these are same INSTANCES return with the existing one.
            {
                return foundField;
            }
            if (foundField.Name == field.Name)
            {
                return foundField;
            }

            return null; // the field is unique if we reach here.
        }

        /// <summary>
        /// Only a "Field" element is handled. Its Source attribute decides which subclass reads the
        /// body.
        /// </summary>
        public bool Import(MlReader reader, string NodeName)
        {
            DataField newField;
            if (NodeName.Equals("Field"))
            {
                string temp = reader.ReadAttributeTextValue("Source");
                newField = null;
                if (DataFieldSourceClass.TryParse(temp, out DataFieldSource source))
                {
                    switch (source)
                    {
                        case DataFieldSource.TemplateField:
                            newField = new DataFields.TemplateField();
                            reader.ReadObjectData<DataFields.TemplateField>((DataFields.TemplateField)newField, NodeName);
                            break;
                        case DataFieldSource.FormattedTextField:
                            newField = new DataFields.FormattedTextField();
                            reader.ReadObjectData<DataFields.FormattedTextField>((DataFields.FormattedTextField)newField, NodeName);
                            break;
                        case DataFieldSource.Explicit:
                            newField = new DataFields.ExplicitDataField();
                            reader.ReadObjectData<DataFields.ExplicitDataField>((DataFields.ExplicitDataField)newField, NodeName);
                            break;
                        // Unknown, DesignDataField or an unparseable Source produce no field. The
                        // element still counts as handled because true is returned.
                        case DataFieldSource.Unknown:
                        case DataFieldSource.DesignDataField:
                        default:
                            break;
                    }
                }
                if (newField != null)
                {
                    // Subscribing lets a change in any loaded field mark this collection dirty.
                    newField.UpdateStateChanged += Field_UpdateStateChanged;
                    Add(newField);
                }
            }
            else { return false; }
            return true;
        }

        /// <summary>
        /// Any change to a field marks the whole collection dirty.
        /// </summary>
        private void Field_UpdateStateChanged(object? sender, EventArgs e)
        {
            UpdateRequired = true;
        }

        /// <summary>
        /// Fields are written in name order. Because hash order varies between runs, this keeps
        /// saved files the same from run to run.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("Fields");
            foreach (DataField field in _NameList)
            {
                field.WriteXml(writer);
            }
            writer.WriteEndElement();
        }

        #region IEnumerable Members

        /// <summary>
        /// The enumerator, the indexer and ForEach all use name order. Changing the collection
        /// during a foreach makes the List enumerator throw InvalidOperationException.
        /// </summary>
        public IEnumerator<DataField> GetEnumerator()
        {
            return _NameList.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _NameList.GetEnumerator();
        }

        IEnumerator<DataField> IEnumerable<DataField>.GetEnumerator()
        {
            return _NameList.GetEnumerator();
        }
        #endregion

        /// <summary> Returns the number of <b>fields</b> within the collection.</summary>
        /// <value>The number of fields contained in the collection.</value>
        public int Count { get { return _NameList.Count; } }

        /// <summary>
        /// Removes the field at the specified index
        /// </summary>
        /// <param name="index">The index of the item to remove.</param>
        public void RemoveAt(int index)
        {
            // An index out of range is ignored rather than throwing.
            if (index < 0 || index >= _NameList.Count)
            {
                return;
            }

            DataField field = _NameList[index];
            _NameList.RemoveAt(index);
            string name = field.Name;
            int min = 0;
            int mid;
            // _hashList.Count is used here because _NameList has already lost the item and is one
            // shorter.
            int max = _hashList.Count;
            int smax = max;
            int foundHashCode = name.GetHashCode();
            while (min < smax)
            {
                mid = min + (smax - min) / 2;
                if (_hashList[mid].HashCode < foundHashCode)
                    min = mid + 1;
                else
                    smax = mid;
            }
            if (min < max) // we found the field, existig field below lower bounds.
            {
                if (_hashList[min].HashCode == foundHashCode)
                {
                    if (_hashList[min].Name == name)
                    {
                        _hashList.RemoveAt(min);
                    }

                    // the field is found in the middle of the range so test above and below to see if it exists:
                    int i = min - 1;
                    while (i >= 0 && _hashList[i].HashCode == foundHashCode)
                    {
                        if (_hashList[i].Name == name)
                        {
                            _hashList.RemoveAt(i);
                        }
                        --i;
                    }

                    i = min + 1;
                    while (i < _hashList.Count && _hashList[i].HashCode == foundHashCode)
                    {
                        if (_hashList[i].Name == name)
                        {
                            _hashList.RemoveAt(i);
                        }
                        ++i;
                    }
                }
            }
        }

        /// <summary>
        /// Removes the specified field
        /// </summary>
        /// <param name="field">The field to Remove.</param>
        public bool Remove(DataField field)
        {
            // A null name would make GetHashCode throw, so such a field is reported as not found.
            if (field.Name == null) // not valid.
            {
                return false;
            }
            string name = field.Name;
            int min = 0;
            int mid;
            int max = _NameList.Count;
            int smax = max;
            int foundHashCode = name.GetHashCode();
            while (min < smax)
            {
                mid = min + (smax - min) / 2;
                if (_hashList[mid].HashCode < foundHashCode)
                    min = mid + 1;
                else
                    smax = mid;
            }
            if (min < max) // we found the field, existig field below lower bounds.
            {
                if (_hashList[min].HashCode == foundHashCode)
                {
                    if (_hashList[min].Name == name)
                    {
                        _hashList.RemoveAt(min);
                        _NameList.Remove(field);
                        return true;
                    }

                    // the field is found in the middle of the range so test above and below to see if it exists:
                    int i = min - 1;
                    while (i >= 0 && _hashList[i].HashCode == foundHashCode)
                    {
                        if (_hashList[i].Name == name)
                        {
                            _hashList.RemoveAt(i);
                            _NameList.Remove(field);
                            return true;
                        }
                        --i;
                    }

                    i = min + 1;
                    while (i < max && _hashList[i].HashCode == foundHashCode)
                    {
                        if (_hashList[i].Name == name)
                        {
                            _hashList.RemoveAt(i);
                            _NameList.Remove(field);
                            return true;
                        }
                        ++i;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Clears the collection
        /// </summary>
        public void Clear()
        {
            // The fields are neither disposed nor unsubscribed here.
            _hashList.Clear();
            _NameList.Clear();
        }

        /// <summary>
        /// Performs the specified action on each element of the <see cref="List"/>.
        /// </summary>
        /// <param name="action">The <c>Sytem.Action</c> delegate to perform on each element of the <see cref="List"/>.</param>
        public void ForEach(Action<DataField> action)
        {
            _NameList.ForEach(action);
        }

        /// <summary> Sorts the lists by hash code and by name.</summary>
        public void Sort()
        {
            // Hash order serves the binary searches. Name order serves enumeration, the indexer
            // and WriteXml.
            _hashList.Sort(CompareByHashCode);
            _NameList.Sort(CompareByName);
        }

        private int CompareByHashCode(DataField field1, DataField field2)
        {
            // int.CompareTo is used because subtracting two hashes could overflow.
            return field1.HashCode.CompareTo(field2.HashCode);
        }

        private int CompareByName(DataField field1, DataField field2)
        {
            // string.CompareTo is culture-sensitive, so name order can differ between machines
            // with different culture settings. A null Name throws.
            return field1.Name.CompareTo(field2.Name);
        }

        #endregion //Methods
    }
}
