/*
 * Keeps message sets in a list sorted by ascending ID, and lookup, insert and removal all rely on
 * that order through the same lower-bound binary search. New sets get an ID one past the highest
 * present, starting at 1000, so they land at the end of the list. The collection subscribes to
 * each set it adds and turns any UpdateStateChanged from a set into its own UpdateRequired, which
 * in turn raises its own UpdateStateChanged; adds and removals also raise CollectionChanged. XML
 * import appends each MessageSet element as it is read, and WriteXml writes all sets inside one
 * wrapper element.
 */
using EVRALIX.Xml;
using System.Collections;
using System.Xml;

namespace EVRALIX.Workbench.PopupMessages
{
    public class MessageSetCollection : IEnumerable<MessageSet>, IXmlReader, IDisposable
    {
        public event EventHandler? UpdateStateChanged;
        private void OnUpdateStateChanged(EventArgs e)
        {
            UpdateStateChanged?.Invoke(this, e);
        }
        private bool updateRequired = false;
        public bool UpdateRequired
        {
            get => updateRequired;
            set { updateRequired = value; OnUpdateStateChanged(EventArgs.Empty); }
        }
        public void ResetUpdateRequired() { updateRequired = false; }

        //..............................................................
        private readonly List<MessageSet> _list = new List<MessageSet>();

        //..............................................................
        #region Creation and Deletion ------------------------------

        public MessageSetCollection()
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Detaches all subscribers from both events, then unsubscribes from and disposes every set
        /// before clearing the list, so afterwards the collection is empty and holds no references
        /// to the sets.
        /// </summary>
        public void Dispose( bool disposing )
        {
            if(disposing)
            {
                if(UpdateStateChanged is not null)
                {
                    foreach(var @delegate in UpdateStateChanged.GetInvocationList().Cast<EventHandler>())
                    {
                        UpdateStateChanged -= @delegate;
                    }
                }
                if(CollectionChanged is not null)
                {
                    foreach(var @delegate in CollectionChanged.GetInvocationList().Cast<EventHandler>())
                    {
                        CollectionChanged -= @delegate;
                    }
                }
                // Dispose of all message sets
                foreach(MessageSet messageSet in _list)
                {
                    messageSet.UpdateStateChanged -= MessageSet_UpdateStateChanged;
                    messageSet.Dispose();
                }
                _list.Clear();
            }
        }

        public event EventHandler? CollectionChanged;

        private void OnCollectionChanged( EventArgs e )
        {
            CollectionChanged?.Invoke(this, e);
        }
        public int Count { get { return _list.Count; } }

        #endregion Creation and Deletion ---------------------------

        #region IEnumerable ----------------------------------------
        public IEnumerator<MessageSet> GetEnumerator()
        { return _list.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator()
        { return _list.GetEnumerator(); }
        #endregion IEnumerable -------------------------------------

        //..............................................................
        private void MessageSet_UpdateStateChanged( object? sender, EventArgs e )
        {
            // Any state change reported by a contained set marks the whole collection as needing
            // an update.
            UpdateRequired = true;
        }

        #region Xml IO ---------------------------------------------
        /// <summary>
        /// Each MessageSet element is read into a new set by the reader and appended at the end of
        /// the list, bypassing Add, so no CollectionChanged or UpdateRequired is raised here; the
        /// ascending ID order that the searches need then depends on the order of the elements in
        /// the XML.
        /// </summary>
        public bool Import( MlReader reader, string NodeName )
        {
            if(NodeName.Equals("MessageSet"))
            {
                _list.Add(reader.ReadClassData<MessageSet>(NodeName));
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The caller chooses the wrapper element name, while each set writes its own MessageSet
        /// element, which is the name Import accepts.
        /// </summary>
        public void WriteXml( XmlWriter writer, string NodeName )
        {
            writer.WriteStartElement(NodeName);
            foreach(MessageSet messageSet in _list)
            {
                messageSet.WriteXml(writer);
            }
            writer.WriteEndElement();
        }
        #endregion Xml IO ------------------------------------------
       

        /// <summary>
        /// Creates a set only when the list is empty, so a fresh collection gets one with parent
        /// -1, the name Message Set and ID 1000. Otherwise it returns the first entry, which is the
        /// set with the lowest ID.
        /// </summary>
        public MessageSet GetDefaultMessageSet()
        {
            if(_list.Count == 0)
            {
                AddNewMessageSet(-1, "Message Set");
            }
            return _list[0];
        }
        /// <summary>
        /// GetNextID gives an ID above the last entry's ID, so in a sorted list Add places the new
        /// set last.
        /// </summary>
        public MessageSet AddNewMessageSet(int parentID, string name)
        {
            MessageSet newMessageSet = new(GetNextID(), parentID, name);
            Add(newMessageSet);
            return newMessageSet;
        }

        /// <summary>
        /// Finds the first position whose ID is not less than the new one. Example with IDs 1000,
        /// 1002, 1005 and new ID 1003: mid 1 holds 1002 &lt; 1003 so lo becomes 2, mid 2 holds 1005
        /// so hi becomes 2, and the set is inserted at index 2. A duplicate ID returns false
        /// without subscribing or raising events.
        /// </summary>
        private bool Add(MessageSet messageSet)
        {
            int id = messageSet.ID;
            int lo = 0;
            int mid, hi = _list.Count;
            int count = hi;
            while(lo < hi)
            {
                mid = lo + ((hi - lo) >> 1);
                if(_list[mid].ID < id)
                {
                    lo = mid + 1;
                }
                else
                {
                    hi = mid;
                }
            }
            if(lo < count && _list[lo].ID == id)
            {
                return false;
            }

            messageSet.UpdateStateChanged += MessageSet_UpdateStateChanged;
            // A position equal to the old count means every existing ID is smaller, so the set is
            // appended.
            if(lo >= count)
            {
                _list.Add(messageSet);
            }
            else
            {
                _list.Insert(lo, messageSet);
            }
            UpdateRequired = true;
            OnCollectionChanged(EventArgs.Empty);
            return true;
        }
        /// <summary>
        /// Locates the entry by the given set's ID rather than by reference, then unsubscribes,
        /// removes it and raises both events; an ID that is not present returns false and changes
        /// nothing.
        /// </summary>
        public bool Remove(MessageSet messageSet)
        {
            int id = messageSet.ID;
            int lo = 0;
            int mid, hi = _list.Count;
            int count = hi;
            while(lo < hi)
            {
                mid = lo + ((hi - lo) >> 1);
                if(_list[mid].ID < id)
                {
                    lo = mid + 1;
                }
                else
                {
                    hi = mid;
                }
            }
            if(lo < count && _list[lo].ID == id)
            {
                messageSet.UpdateStateChanged -= MessageSet_UpdateStateChanged;
                _list.RemoveAt(lo);
                UpdateRequired = true;
                OnCollectionChanged(EventArgs.Empty);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Uses the same lower-bound search as Add and returns the set only when the found position
        /// is inside the list and holds exactly this ID; otherwise it returns null.
        /// </summary>
        public MessageSet? Find(int messageSetID)
        {
            int lo = 0;
            int mid, hi = _list.Count;
            int count = hi;
            while(lo < hi)
            {
                mid = lo + ((hi - lo) >> 1);
                if(_list[mid].ID < messageSetID)
                {
                    lo = mid + 1;
                }
                else
                {
                    hi = mid;
                }
            }
            if(lo < count && _list[lo].ID == messageSetID)
            {
                return _list[lo];
            }
            return null;
        }

        //..............................................................
        private int GetNextID()
        {
            // With an empty list, or a highest ID below 1000, the result is 1000; otherwise it is
            // the last ID plus one, so a last ID of 1005 gives 1006. Reading the last entry as the
            // highest ID relies on the list being sorted.
            int id = 1000;

            // Do not allow a mutli-threaded process to add to the collection faster than it can sort 
            if(Count > 0 && _list[Count - 1].ID >= id)
            {
                id = _list[Count - 1].ID + 1;
            }
            return id;
        }

        /// <summary>
        /// Reports whether a set with this ID exists, using the same search and bounds check as
        /// Find.
        /// </summary>
        public bool Contains(int messageSetID)
        {
            int lo = 0;
            int mid, hi = _list.Count;
            int count = hi;
            while(lo < hi)
            {
                mid = lo + ((hi - lo) >> 1);
                if(_list[mid].ID < messageSetID)
                {
                    lo = mid + 1;
                }
                else
                {
                    hi = mid;
                }
            }
            if(lo < count && _list[lo].ID == messageSetID)
            {
                return true;
            }
            return false;
        }

    }
}
