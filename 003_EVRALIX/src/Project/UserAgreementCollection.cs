/*
 * Keeps a project's user agreements in a list that Add keeps in ascending ID order, so Add, Remove
 * and FindByID can locate entries by binary search. The collection subscribes to each held
 * agreement's UpdateStateChanged, so a change inside any agreement sets the collection's
 * UpdateRequired. Clear and Dispose detach those handlers and dispose the agreements.
 * AddNewAgreement derives the next ID and Index from the current contents. Read and Import instead
 * append loaded agreements in their stored order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using EVRALIX.Serialization;
using EVRALIX.Xml;

namespace EVRALIX.Project
{
    public class UserAgreementCollection : IDSISerializer, IXmlReader, IEnumerable<UserAgreement>, IDisposable
    {
        private static readonly short FILEVER = 100;

        public event EventHandler CollectionChanged;
        protected virtual void OnCollectionChanged(EventArgs e)
        {
            CollectionChanged?.Invoke(this, e);
        }
        public event EventHandler UpdateStateChanged;
        private void OnUpdateStateChanged(EventArgs e)
        {
            UpdateStateChanged?.Invoke(this, e);
        }

        private bool updateRequired;
        /// <summary>
        /// Unlike an agreement's flag, this raises UpdateStateChanged only when the value actually
        /// changes.
        /// </summary>
        public bool UpdateRequired
        {
            get => updateRequired;
            set
            {
                if (updateRequired != value)
                {
                    updateRequired = value;
                    OnUpdateStateChanged(EventArgs.Empty);
                }
            }
        }
        public void ResetUpdateRequired()
        {
            updateRequired = false;
        }
        /// <summary>
        /// Attached to every agreement the collection holds, so any change inside one marks the
        /// collection dirty.
        /// </summary>
        private void Object_UpdateStateChanged(object sender, EventArgs e)
        {
            UpdateRequired = true;
        }
        /// <summary>
        /// Add inserts in ascending ID order and rejects duplicate IDs. The binary searches in Add,
        /// Remove and FindByID rely on that order.
        /// </summary>
        private readonly List<UserAgreement> _list = new();
        public int Count => _list.Count;

        public UserAgreementCollection()
        {
        }
        /// <summary>
        /// Returns null instead of throwing for any index outside 0 to Count - 1.
        /// </summary>
        public UserAgreement this[int index]
        {
            get
            {
                if (index >= 0 && index < _list.Count)
                {
                    return _list[index];
                }

                return null;
            }
        }

        private bool disposedValue;
        /// <summary>
        /// Runs only once. Handlers are removed before Clear, so the events that Clear raises reach
        /// no subscribers.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    if (CollectionChanged != null)
                    {
                        foreach (EventHandler d in CollectionChanged.GetInvocationList())
                        {
                            CollectionChanged -= d;
                        }
                    }
                    if (UpdateStateChanged != null)
                    {
                        foreach (EventHandler d in UpdateStateChanged.GetInvocationList())
                        {
                            UpdateStateChanged -= d;
                        }
                    }
                    Clear();
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Unhooks and disposes every non-null agreement, so the collection owns what it holds. It
        /// then empties the list, marks itself dirty and raises CollectionChanged, even if the list
        /// was already empty.
        /// </summary>
        public void Clear()
        {
            foreach (var agreement in _list)
            {
                if (agreement != null)
                {
                    agreement.UpdateStateChanged -= Object_UpdateStateChanged;
                    agreement.Dispose();
                }
            }
            _list.Clear();
            UpdateRequired = true;
            OnCollectionChanged(EventArgs.Empty);
        }
        /// <summary>
        /// Null and an agreement whose ID is already present are ignored silently and left
        /// unhooked. With notify false, the agreement is still inserted and hooked, but neither the
        /// dirty flag nor CollectionChanged is raised.
        /// </summary>
        public void Add(UserAgreement agreement, bool notify)
        {
            if (agreement == null)
            {
                return;
            }

            int key = agreement.ID;

            // binary search for insert point
            int lo = 0, mid;
            int hi = _list.Count;
            // This lower-bound search ends at the first position whose ID is not less than key.
            // For IDs [1000, 1002, 1005] and key 1003: mid 1 holds 1002, so lo becomes 2; mid 2
            // holds 1005, so hi becomes 2; the agreement is inserted at 2.
            while (lo < hi)
            {
                mid = lo + (hi - lo) / 2;
                if (_list[mid].ID < key)
                {
                    lo = mid + 1;
                }
                else
                {
                    hi = mid;
                }
            }
            // here lo == hi == insertion index
            // lo == n || lo < n && list[lo]>=x
            if (lo < _list.Count && _list[lo].ID == key)
            {
                // already exists we do not add it
                return;
            }
            // insert not exist
            if (lo == _list.Count)
            {
                _list.Add(agreement);
            }
            else
            {
                _list.Insert(lo, agreement);
            }
            agreement.UpdateStateChanged += Object_UpdateStateChanged;
            if (notify)
            {
                UpdateRequired = true;
                OnCollectionChanged(EventArgs.Empty);
            }
        }


        /// <summary>
        /// Returns true for null and for a removed entry, and false when no entry has that ID.
        /// Matching is by ID, so a different instance with the same ID removes the stored one.
        /// </summary>
        public bool Remove(UserAgreement userAggreement, bool notify)
        {
            if (userAggreement == null)
            {
                return true;
            }

            int key = userAggreement.ID;

            // binary search for entry
            int lo = 0, mid;
            int hi = _list.Count;
            while (lo < hi)
            {
                mid = lo + (hi - lo) / 2;
                if (_list[mid].ID < key)
                {
                    lo = mid + 1;
                }
                else
                {
                    hi = mid;
                }
            }
            // here lo == hi == insertion index
            // lo == n || lo < n && list[lo]>=x
            if (lo < _list.Count && _list[lo].ID == key)
            {
                // found remove
                _list.RemoveAt(lo);
                if (notify)
                {
                    UpdateRequired = true;
                    OnCollectionChanged(EventArgs.Empty);
                }
                return true;
            }
            //else not found do nothing
            return false;
        }


        /// <summary>
        /// Takes the next ID and Index, so the new agreement never collides with an existing ID,
        /// then adds it with notification.
        /// </summary>
        public UserAgreement AddNewAgreement(string name, string description)
        {
            int id = GetNextID();
            int index = GetNextIndex();
            var newUserAgreement = new UserAgreement(id, index, name, description);
            Add(newUserAgreement, true);
            return newUserAgreement;
        }

        /// <summary>
        /// Returns one more than the largest ID, but never less than 1000. An empty list gives
        /// 1000, and IDs 1000 and 1005 give 1006. IDs below 1000 do not affect the result.
        /// </summary>
        private int GetNextID()
        {
            int rv = 1000;
            int index = _list.Count;
            while (--index >= 0)
            {
                if (_list[index].ID >= rv)
                {
                    rv = _list[index].ID + 1;
                }
            }
            return rv;
        }

        /// <summary>
        /// Returns one more than the largest Index, or 0 when the list is empty. Indexes 0 and 3
        /// give 4, and gaps are not reused.
        /// </summary>
        private int GetNextIndex()
        {
            int rv = 0;
            int index = _list.Count;
            while (--index >= 0)
            {
                if (_list[index].Index >= rv)
                {
                    rv = _list[index].Index + 1;
                }
            }
            return rv;
        }

        /// <summary>
        /// Uses the same lower-bound search as Add. Returns null when the ID is absent or the list
        /// is empty.
        /// </summary>
        public UserAgreement FindByID(int ID)
        {
            // binary search for entry
            int lo = 0, mid;
            int hi = _list.Count;
            while (lo < hi)
            {
                mid = lo + (hi - lo) / 2;
                if (_list[mid].ID < ID)
                {
                    lo = mid + 1;
                }
                else
                {
                    hi = mid;
                }
            }
            // here lo == hi == insertion index
            // lo == n || lo < n && list[lo]>=x
            if (lo < _list.Count && _list[lo].ID == ID)
            {
                return _list[lo];
            }
            return null;

        }
        /// <summary>
        /// Scans in list order and returns the first agreement whose Name equals the argument under
        /// string.Equals, which is ordinal and case-sensitive. Returns null when none match.
        /// </summary>
        public UserAgreement FindUserAggreementByName(string Name)
        {
            int limit = Count;
            for (int i = 0; i < limit; i++)
            {
                if (_list[i].Name.Equals(Name))
                {
                    return _list[i];
                }
            }

            return null;
        }

        #region Interface EVRALIX.Serialization.IDSISerializer
        /// <summary>
        /// Appends agreements in stored order without sorting or duplicate checks, so lookups by ID
        /// rely on the data already being in ascending ID order. Null entries are skipped, so Count
        /// can end below the stored count. No events are raised.
        /// </summary>
        public void Read(ProjectReader reader)
        {
            _ = reader.ReadInt16();
            int count = reader.ReadInt32();
            // Presizes the list. List<T> throws if this is negative or below the current Count.
            _list.Capacity = count;
            for (int i = 0; i < count; i++)
            {
                var newUserAggreement = reader.ReadObject<UserAgreement>();
                if (newUserAggreement != null)
                {
                    _list.Add(newUserAggreement);
                    newUserAggreement.UpdateStateChanged += Object_UpdateStateChanged;
                }
            }
        }
        /// <summary>
        /// Returns 4 plus the sizes WriteObject reports for each agreement.
        /// </summary>
        public int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);

            int count = _list.Count;
            writer.Write(count);

            int writeCount = 0;
            for (int i = 0; i < count; i++)
            {
                UserAgreement userAggreement = _list[i];
                writeCount += writer.WriteObject(userAggreement);
            }
            return 4 + writeCount;
        }
        #endregion

        #region Interface IXmlReader
        /// <summary>
        /// Handles only UserAgreement nodes, appending each in document order without sorting, as
        /// Read does. Any other name returns false.
        /// </summary>
        public bool Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("UserAgreement"))
            {
                var newAgreement = reader.ReadClassData<UserAgreement>(NodeName);
                if (newAgreement != null)
                {
                    _list.Add(newAgreement);
                    newAgreement.UpdateStateChanged += Object_UpdateStateChanged;
                }
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Writes agreements in list order, which is ascending ID when they came in through Add.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("UserAgreements");
            foreach (var agreement in _list)
            {
                agreement.WriteXml(writer);
            }
            writer.WriteEndElement();
        }

        #endregion

        #region IEnumerable implementation
        /// <summary>
        /// Enumerates the underlying list directly. Adding or removing agreements during a foreach
        /// makes the List&lt;T&gt; enumerator throw.
        /// </summary>
        public IEnumerator<UserAgreement> GetEnumerator()
        {
            return ((IEnumerable<UserAgreement>)_list).GetEnumerator();
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable<UserAgreement>)_list).GetEnumerator();
        }
        #endregion
    }
}
