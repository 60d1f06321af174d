/*
 * Holds messages in a list ordered by ascending ID and offers index access, ID lookup, adding and
 * removal. New messages take the next ID after the highest present, at least 1000, together with
 * the ID of the message set they belong to. Each message added through Add is subscribed so that
 * its UpdateStateChanged sets this collection's UpdateRequired, and each change made through Add,
 * Remove or RemoveAt raises CollectionChanged. XML import appends Message elements as they are
 * read, and WriteXml writes every message under a wrapper element chosen by the caller.
 */
using EVRALIX.Xml;
using System.Xml;

namespace EVRALIX.Workbench.PopupMessages
{
    public class MessagesCollection : IEnumerable<Message>, IXmlReader, IDisposable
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
        private readonly List<Message> _list = new List<Message>();

        //..............................................................
        #region Creation and Deletion ------------------------------

        public MessagesCollection()
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Detaches all subscribers from both events, then unsubscribes from and disposes every
        /// message before clearing the list.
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
                // Dispose of all messages
                foreach(Message message in _list)
                {
                    message.UpdateStateChanged -= Message_UpdateStateChanged;
                    message.Dispose();
                }
                _list.Clear();
            }
        }

        /// <summary>
        /// Indexes by list position, which follows ID order, not by message ID; Find looks a
        /// message up by ID.
        /// </summary>
        public Message this[int index] { get { return _list[index]; } }
        public event EventHandler? CollectionChanged;

        private void OnCollectionChanged( EventArgs e )
        {
            CollectionChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Creates a message in the given set with "New Message" in both places that AddMessage
        /// fills with caption and text.
        /// </summary>
        public Message AddNewMessage( int messageSetID)
        {
            Message newMessage = new(GetNextID(), messageSetID, "New Message", "New Message");
            Add(newMessage);
            return newMessage;
        }
        public Message AddMessage( int messageSetID, string caption, string text )
        {
            Message newMessage = new(GetNextID(), messageSetID, caption, text);
            Add(newMessage);
            return newMessage;
        }
        /// <summary>
        /// Does not reserve the ID, so two calls with no Add between them return the same value. An
        /// empty list gives 1000, and a last ID of 1004 gives 1005; this relies on the last entry
        /// having the highest ID.
        /// </summary>
        public int GetNextID()
        {
            int id = 1000;

            // Do not allow a mutli-threaded process to add to the collection faster than it can sort 
            if(Count > 0 && _list[Count - 1].ID >= id)
            {
                id = _list[Count - 1].ID + 1;
            }
            return id;
        }
        /// <summary>
        /// Returns false and changes nothing when a message with the same ID is already present;
        /// otherwise it inserts at the lower-bound position, subscribes, and raises UpdateRequired
        /// and CollectionChanged. Example: IDs 1000 and 1004 with new ID 1002: mid 1 holds 1004 so
        /// hi becomes 1, mid 0 holds 1000 so lo becomes 1, and the message goes between them.
        /// </summary>
        public bool Add(Message message)
        {
            int id = message.ID;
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

            message.UpdateStateChanged += Message_UpdateStateChanged;
            if(lo >= count)
            {
                _list.Add(message);
            }
            else
            {
                _list.Insert(lo, message);
            }
            UpdateRequired = true;
            OnCollectionChanged(EventArgs.Empty);
            return true;
        }
        /// <summary>
        /// Matches by the given message's ID rather than by reference; an ID that is not present
        /// returns false with no events.
        /// </summary>
        public bool Remove(Message message)
        {
            int id = message.ID;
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
                message.UpdateStateChanged -= Message_UpdateStateChanged;
                _list.RemoveAt(lo);
                UpdateRequired = true;
                OnCollectionChanged(EventArgs.Empty);
                return true;
            }
            return false;
        }
        /// <summary>
        /// An out-of-range index is ignored without an exception or events; otherwise the handler
        /// is removed before the message leaves the list.
        /// </summary>
        public void RemoveAt(int index)
        {
            if(index < 0 || index >= _list.Count)
            {
                return;
            }
            _list[index].UpdateStateChanged -= Message_UpdateStateChanged;
            _list.RemoveAt(index);
            UpdateRequired = true;
            OnCollectionChanged(EventArgs.Empty);
        }
        /// <summary>
        /// Returns the message only when the lower-bound position is inside the list and holds
        /// exactly this ID, otherwise null.
        /// </summary>
        public Message? Find(int ID)
        {
            int lo = 0;
            int mid, hi = _list.Count;
            int count = hi;
            while(lo < hi)
            {
                mid = lo + ((hi - lo) >> 1);
                if(_list[mid].ID < ID)
                {
                    lo = mid + 1;
                }
                else
                {
                    hi = mid;
                }
            }
            if(lo < count && _list[lo].ID == ID)
            {
                return _list[lo];
            }
            return null;
        }
        public int Count { get { return _list.Count; } }

        //..............................................................
        private void Message_UpdateStateChanged( object? sender, EventArgs e )
        {
            // Any state change reported by a contained message marks the whole collection as
            // needing an update.
            UpdateRequired = true;
        }

        #endregion Creation and Deletion ---------------------------

        #region IEnumerable ----------------------------------------
        public IEnumerator<Message> GetEnumerator()
        { return _list.GetEnumerator(); }
        /// <summary>
        /// Every enumerator form returns the list's own enumerator, so enumeration runs in ID
        /// order, and changing the list during a foreach makes that enumerator throw.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        { return _list.GetEnumerator(); }
        IEnumerator<Message> IEnumerable<Message>.GetEnumerator()
        { return _list.GetEnumerator(); }
        #endregion IEnumerable -------------------------------------

        #region Xml IO ---------------------------------------------
        /// <summary>
        /// Each Message element is read by the reader and appended as is, bypassing Add, so nothing
        /// is raised and the ID order depends on the XML element order.
        /// </summary>
        public bool Import( MlReader reader, string NodeName )
        {
            if(NodeName.Equals("Message"))
            {
                _list.Add(reader.ReadClassData<Message>(NodeName));
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Each message is written as a Message element, the name Import accepts, inside the
        /// wrapper element named by the caller.
        /// </summary>
        public void WriteXml( XmlWriter writer, string NodeName )
        {
            writer.WriteStartElement(NodeName);
            foreach(Message message in _list)
            {
                message.WriteXml(writer, "Message");
            }
            writer.WriteEndElement();
        }
        #endregion Xml IO ------------------------------------------
    }

}
