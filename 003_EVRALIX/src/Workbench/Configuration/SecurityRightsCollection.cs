using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EVRALIX.Collections;
using EVRALIX.Enums;
using EVRALIX.Project.Events;
using EVRALIX.Serialization;
using EVRALIX.Xml;

namespace EVRALIX.Workbench.Configuration
{
    /// <summary>
    /// Rights kept sorted by ascending RightID, with at most one entry per ID. Every lookup is a
    /// binary search that depends on this order. Rights stored through Add, AddIfMissing or Read
    /// forward their change events through this collection.
    /// </summary>
    public class SecurityRightsCollection : IEnumerable<SecurityRight>, IDSISerializer, IDisposable
    {
        #region UpdateStateChanged Event Members
        public event System.EventHandler? UpdateStateChanged;
        private void OnUpdateStateChanged(System.EventArgs e)
        {
            UpdateStateChanged?.Invoke(this, e);
        }
        #endregion

        #region SecurityRightValueChanged Event Members
        public event SecurityRightValueChangedHandler? SecurityRightValueChanged;
        /// <summary>
        /// Raises the value-changed event with the collection itself as sender.
        /// </summary>
        public void TriggerCollectionChangedEvent(bool notify)
        {
            SecurityRightValueChanged?.Invoke(this, new SecurityRightValueChangedArgs(notify));
        }
        #endregion

        #region Member Variables
        private readonly System.Collections.Generic.List<SecurityRight> _list = new System.Collections.Generic.List<SecurityRight>();
        private bool _updateRequired;
        #endregion

        #region Public Properties
        public bool UpdateRequired
        {
            get
            {
                return _updateRequired;
            }
            set
            {
                _updateRequired = value;
                OnUpdateStateChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Clears the flag on the collection and on every right, without raising any event.
        /// </summary>
        public void ResetUpdateRequired()
        {
            _updateRequired = false;
            foreach (SecurityRight right in _list)
                right.ResetUpdateRequired();
        }
        #endregion

        #region Event Functions
        private void Right_UpdateStateChanged(object? sender, EventArgs e)
        {
            UpdateRequired = true;
        }

        /// <summary>
        /// Forwards the event with the original sender, which is the right, not the collection.
        /// </summary>
        private void Right_SecurityRightValueChanged(object? sender, SecurityRightValueChangedArgs e)
        {
            SecurityRightValueChanged?.Invoke(sender, e);
        }
        #endregion

        #region Constructors
        public SecurityRightsCollection()
        {
            _list = new System.Collections.Generic.List<SecurityRight>();
        }
        #endregion

        #region IDispose Members
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (UpdateStateChanged is not null)
                {
                    foreach (EventHandler handler in UpdateStateChanged.GetInvocationList().Cast<EventHandler>())
                        UpdateStateChanged -= handler;
                }
                if (SecurityRightValueChanged is not null)
                {
                    foreach (SecurityRightValueChangedHandler handler in SecurityRightValueChanged.GetInvocationList().Cast<SecurityRightValueChangedHandler>())
                        SecurityRightValueChanged -= handler;
                }
            }
        }
        #endregion

        #region CustomSecurityRightsCollection Members

        public SecurityRight this[int index]
        {
            get
            {
                return _list[index];
            }
        }

        /// <summary>
        /// Disposing each right drops all of its subscribers, including this collection's handlers.
        /// </summary>
        public void Clear()
        {
            foreach (SecurityRight right in _list)
                right.Dispose();
            _list.Clear();
            UpdateRequired = true;
        }

        public int Count
        {
            get
            {
                return _list.Count;
            }
        }

        /// <summary>
        /// An index out of range is ignored. Removal here flags no update and raises no
        /// value-changed event.
        /// </summary>
        public void RemoveAt(int index)
        {
            if (index < 0 || index >= _list.Count)
                return;
            _list[index].Dispose();
            _list.RemoveAt(index);
        }

        /// <summary>
        /// The search yields the first index whose ID is not less than the new one. For IDs [1001,
        /// 2005, 3000], adding 2000 inserts at 1, and adding 2005 updates the existing entry. On a
        /// match the stored object is kept and only the value is copied, so the passed-in right is
        /// neither stored nor subscribed.
        /// </summary>
        public void Add(SecurityRight right, bool notify, bool updateRequired, bool notifyFirstLevel)
        {
            ushort rightID = right.RightID;

            // Find the index
            int min = 0, max, mid;
            int length = _list.Count;
            max = length;

            // The while loop will try to find the index where the passed in member should
            // reside. If the member is already in the list, then the index of that member
            // will be returned.
            while (min < max)
            {
                // Written this way so min + max cannot overflow.
                mid = min + ((max - min) / 2);
                if (_list[mid].RightID < rightID)
                    min = mid + 1;
                else
                    max = mid;
            }

            // Check to see if the value at the index is the same as the passed in member
            if (min < length && _list[min].RightID == rightID)
            {
                // The passed in member and the member at the found index are the same. In that
                // case the passed in member should be used to override the member at the
                // found index.
                _list[min].SetValue(right.Value, notify, updateRequired, notifyFirstLevel);
                return;
            }
            else
            {
                // The passed in member can be added
                right.UpdateStateChanged += new EventHandler(Right_UpdateStateChanged);
                right.SecurityRightValueChanged += new SecurityRightValueChangedHandler(Right_SecurityRightValueChanged);

                if (min == length)
                {
                    // The index is at the end of the list, so the right value can just be added
                    _list.Add(right);
                }
                else
                {
                    // The passed in member must be inserted in the middle of the collection.
                    _list.Insert(min, right);
                }
                UpdateRequired = true;

                // The sender is the added right. When notifyFirstLevel is false, only
                // UpdateStateChanged fires.
                if (notifyFirstLevel && SecurityRightValueChanged is not null)
                    SecurityRightValueChanged(right, new SecurityRightValueChangedArgs(notify));
            }
        }

        /// <summary>
        /// Like Add, but an existing entry with the same ID is left untouched. The return value
        /// tells whether the right was stored. No value-changed event is raised.
        /// </summary>
        public bool AddIfMissing(SecurityRight right)
        {
            ushort rightID = right.RightID;

            // Find the index
            int min = 0, max, mid;
            int length = _list.Count;
            max = length;

            // The while loop will try to find the index where the passed in member should
            // reside. If the member is already in the list, then the index of that member
            // will be returned.
            while (min < max)
            {
                mid = min + ((max - min) / 2);
                if (_list[mid].RightID < rightID)
                    min = mid + 1;
                else
                    max = mid;
            }

            // Check to see if the value at the index is the same as the passed in member
            if (min < length && _list[min].RightID == rightID)
            {
                // The passed in member and the member at the found index are the same.
                // The passed in member will not be added
                return false;
            }
            else
            {
                // The passed in member can be added
                right.UpdateStateChanged += new EventHandler(Right_UpdateStateChanged);
                right.SecurityRightValueChanged += new SecurityRightValueChangedHandler(Right_SecurityRightValueChanged);

                if (min == length)
                {
                    // The index is at the end of the list, so the right value can just be added
                    _list.Add(right);
                }
                else
                {
                    // The passed in member must be inserted in the middle of the collection.
                    _list.Insert(min, right);
                }
                UpdateRequired = true;
                return true;
            }
        }

        /// <summary>
        /// Matches by ID, not by reference. The stored entry is removed without being disposed. On
        /// success the value-changed event is always raised, with the collection as sender.
        /// </summary>
        public bool Remove(SecurityRight right, bool notify)
        {
            ushort rightID = right.RightID;

            // Find the index of the specified right
            int min = 0, max, mid;
            int length = _list.Count;
            max = length;
            while (min < max)
            {
                mid = min + ((max - min) / 2);
                if (_list[mid].RightID < rightID)
                    min = mid + 1;
                else
                    max = mid;
            }

            if (min < length && _list[min].RightID == rightID)
            {
                // Found it
                _list[min].UpdateStateChanged -= new EventHandler(Right_UpdateStateChanged);
                _list[min].SecurityRightValueChanged -= new SecurityRightValueChangedHandler(Right_SecurityRightValueChanged);
                _list.RemoveAt(min);
                UpdateRequired = true;
                SecurityRightValueChanged?.Invoke(this, new SecurityRightValueChangedArgs(notify));
                return true;
            }
            else
            {
                // Not found
                return false;
            }
        }

        public SecurityRight? Find(ProjectRights projectRight)
        {
            return Find((ushort)projectRight);
        }

        public SecurityRight? Find(MenuRights menuRight)
        {
            return Find((ushort)menuRight);
        }

        public SecurityRight? Find(ToolbarRights toolbarRight)
        {
            return Find((ushort)toolbarRight);
        }

        public SecurityRight? Find(ViewRights viewRight)
        {
            return Find((ushort)viewRight);
        }

        /// <summary>
        /// Returns null when no right has this ID.
        /// </summary>
        public SecurityRight? Find(ushort rightID)
        {
            int min = 0, max, mid;
            int length = _list.Count;
            max = length;
            while (min < max)
            {
                mid = min + ((max - min) / 2);
                if (_list[mid].RightID < rightID)
                    min = mid + 1;
                else
                    max = mid;
            }
            if (min < length && _list[min].RightID == rightID)
            {
                // Found it
                return _list[min];
            }
            else
            {
                // Not found
                return null;
            }
        }

        public bool Contains(SecurityRight right)
        {
            return Contains(right.RightID);
        }

        public bool Contains(ushort rightID)
        {
            int min = 0, max, mid;
            int length = _list.Count;
            max = length;
            while (min < max)
            {
                mid = min + ((max - min) / 2);
                if (_list[mid].RightID < rightID)
                    min = mid + 1;
                else
                    max = mid;
            }
            if (min < length && _list[min].RightID == rightID)
            {
                // Found it
                return true;
            }
            else
            {
                // Not found
                return false;
            }
        }
        #endregion

        #region Enumerator
        public IEnumerator<SecurityRight> GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        IEnumerator<SecurityRight> IEnumerable<SecurityRight>.GetEnumerator()
        {
            return _list.GetEnumerator();
        }
        #endregion

        #region IDSISerializer Members
        private static readonly short FILEVER = 100;

        /// <summary>
        /// The version is read but not checked. Entries are appended in file order with no sorting
        /// or duplicate check, so the sorted invariant depends on the file having been written from
        /// a sorted list. Null entries are skipped. No update is flagged.
        /// </summary>
        public void Read(ProjectReader reader)
        {
            reader.ReadInt16();
            int count = reader.ReadInt32();
            _list.Clear();
            for (int i = 0; i < count; i++)
            {
                SecurityRight? right = reader.ReadObject<SecurityRight>();
                if (right is not null)
                {
                    right.UpdateStateChanged += new EventHandler(Right_UpdateStateChanged);
                    right.SecurityRightValueChanged += new SecurityRightValueChangedHandler(Right_SecurityRightValueChanged);
                    _list.Add(right);
                }
            }
        }

        public int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            int recordCount = _list.Count;
            writer.Write(recordCount);
            int size = 0;
            for (int i = 0; i < recordCount; i++)
                size += writer.WriteObject(_list[i]);
            // The total is the size of every right plus 2 bytes of version and 4 bytes of count.
            return size + 2 + 4;
        }
        #endregion

        #region Private Functions
        /// <summary>
        /// The copies are appended in the same order, which keeps the sort. They are not subscribed
        /// to the clone, so changing them raises no events on it.
        /// </summary>
        public SecurityRightsCollection Clone()
        {
            SecurityRightsCollection collection = new SecurityRightsCollection();
            foreach (SecurityRight right in _list)
                collection._list.Add(new SecurityRight(right.RightID, right.Allowed));
            return collection;
        }
        #endregion
    }
}
