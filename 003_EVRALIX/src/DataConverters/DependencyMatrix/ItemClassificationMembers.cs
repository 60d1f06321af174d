using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

using EVRALIX.Project.Design;
using EVRALIX.Xml;

namespace EVRALIX.DataConverters.DependencyMatrix
{
    /// <summary>
    /// Contains info on the members in a dependency group.
    /// </summary>
    public class ItemClassificationMembers : IDisposable
    {
        #region Constructor

        /// <summary>
        /// Creates a normal <see cref="ItemClassificationMembers"/>.
        /// </summary>
        public ItemClassificationMembers()
        {
        }

        #endregion // Constructor

        #region Fields

        private int _id = 0;
        private string _name = string.Empty;
        private string _description = string.Empty;
        private readonly List<Classification> _members = new List<Classification>();

        private bool updateRequired = false;

        #endregion // Fields

        #region Events

        ///<summary>Notify of changes to the collections</summary>
        public event EventHandler CollectionChanged;

        ///<summary>Notify of changes to the collections</summary>
        protected virtual void OnCollectionChanged(EventArgs e)
        {
            CollectionChanged?.Invoke(this, e);
        }

        ///<summary>Notify of changes to the update state</summary>
        public event EventHandler UpdateStateChanged;

        ///<summary>Notify of changes to the update state</summary>
        private void OnUpdateStateChanged(EventArgs e)
        {
            UpdateStateChanged?.Invoke(this, e);
        }

        #endregion // Events

        #region Properties

        /// <summary>
        /// Gets or sets the ID of the dependency group.
        /// </summary>
        public int ID
        {
            get { return _id; }
            set
            {
                // Assigning the current value does not mark the group as needing an update.
                if (_id == value) return;
                _id = value;
                UpdateRequired = true;
            }
        }

        /// <summary>
        /// Gets or sets the name of the dependency group.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set
            {
                if (_name == value) return;
                _name = value;
                UpdateRequired = true;
            }
        }

        /// <summary>
        /// Gets or sets the description for the dependency group.
        /// </summary>
        public string Description
        {
            get { return _description; }
            set
            {
                if (_description == value) return;
                _description = value;
                UpdateRequired = true;
            }
        }

        /// <summary>
        /// Get or set the Update Required flag
        /// </summary>
        public bool UpdateRequired
        {
            get { return updateRequired; }
            set
            {
                // UpdateStateChanged fires only when the flag changes, so once it is true, further
                // changes raise nothing until it is reset.
                if (updateRequired != value)
                {
                    updateRequired = value;
                    OnUpdateStateChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Reset the UpdateRequired flags
        /// </summary>
        public void ResetUpdateRequired()
        {
            // The field is written directly, so resetting raises no UpdateStateChanged. The
            // members' own flags are left as they are.
            updateRequired = false;
        }

        /// <summary>
        /// Marks this group as requiring an update when a member changes.
        /// </summary>
        private void Object_UpdateStateChanged(object sender, EventArgs e)
        {
            UpdateRequired = true;
        }

        #endregion // Properties

        #region Methods

        #region Disposeable Pattern

        private bool disposedValue;

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // Every handler is detached before ClearMembers runs, so the UpdateRequired
                    // and CollectionChanged notifications that ClearMembers raises reach no one
                    // during disposal.
                    if (CollectionChanged != null)
                        foreach (EventHandler eh in CollectionChanged.GetInvocationList().Cast<EventHandler>())
                            CollectionChanged -= eh;
                    if (UpdateStateChanged != null)
                        foreach (EventHandler eh in UpdateStateChanged.GetInvocationList().Cast<EventHandler>())
                            UpdateStateChanged -= eh;

                    ClearMembers();
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion // Disposeable Pattern

        #region Operational Methods

        /// <summary>
        /// Removes all members from the data.
        /// </summary>
        public void ClearMembers()
        {
            if (_members != null)
            {
                int COUNT = _members.Count;
                for (int i = 0; i < COUNT; i++)
                {
                    var M = _members[i];
                    if (M != null)
                    {
                        // The handler is detached before the member is disposed, so nothing the
                        // member raises while disposing can mark this group. The group owns its
                        // members and disposes them.
                        M.UpdateStateChanged -= Object_UpdateStateChanged;
                        M.Dispose();
                    }
                }
            }
            _members.Clear();
            // This is set and the event raised even when the list was already empty.
            UpdateRequired = true;
            OnCollectionChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Adds the given classification.
        /// </summary>
        public void Add(Classification member, bool notify)
        {
            if (member == null) return;
            int val = member.ID;

            int mid, first = 0;
            int count = _members.Count, last = count;
            while (first < last)
            {
                // Halving the distance instead of averaging first and last keeps the sum from
                // overflowing int on large indices.
                mid = first + (last - first) / 2;
                if (_members[mid].ID < val)
                    first = mid + 1;
                else
                    last = mid;
            }
            // The search yields the first index whose ID is not below the new ID. With IDs [2, 5,
            // 9], adding 5 stops at index 1 and matches, so it is ignored; adding 6 stops at index
            // 2 and is inserted before 9, keeping the list sorted by ID.
            if (first < count && _members[first].ID == val)
                return;     // Duplicate Members are not allowed!

            if (first == _members.Count)
                _members.Add(member);
            else
                _members.Insert(first, member);
            // The group listens to each added member so a member's change marks the group as
            // needing an update. With notify false the member is still inserted and hooked, but no
            // flag is set and no event is raised.
            member.UpdateStateChanged += Object_UpdateStateChanged;
            if (notify)
            {
                UpdateRequired = true;
                OnCollectionChanged(EventArgs.Empty);
            }
        }

        #endregion // Operational Methods

        #region ML File Handling

        /// <summary>
        /// Gets the specific member data from the given reader.
        /// </summary>
        /// <param name="reader">The reader to pull data from.</param>
        /// <param name="NodeName">The name of the node to read.</param>
        /// <returns><c>true</c> if the data was read; otherwise <c>false</c> if the data was not expected here.</returns>
        public bool Import(MlReader reader, string NodeName)
        {
            // Values are written to the fields directly, so importing neither sets UpdateRequired
            // nor raises any event. Unknown node names return false so the caller can deal with
            // them.
            if (NodeName.Equals("ID"))
                _id = reader.ReadIntNodeValue(NodeName);
            else if (NodeName.Equals("Name"))
                _name = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals("Description"))
                _description = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals("Member"))
            {
                Classification? C = reader.ReadClassData<Classification>(NodeName);
                if (C != null)
                    Add(C, false);
            }
            else
                return false;

            return true;
        }

        /// <summary>
        /// Writes the dependency group data to the given <see cref="XmlWriter"/>.
        /// </summary>
        /// <param name="writer">The destination.</param>
        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("DependencyGroup");
            writer.WriteElementString("ID", _id.ToString());
            writer.WriteElementString("Name", _name);
            // Description is left out when it is empty or whitespace. After reading back, it stays
            // empty.
            if (!string.IsNullOrWhiteSpace(_description))
                writer.WriteElementString("Description", _description);
            // Members are written in list order, which is ascending ID for members added through
            // Add.
            foreach (var M in _members)
            {
                M.WriteXml(writer);
            }
            writer.WriteEndElement();
        }

        #endregion // ML File Handling

        #endregion // Methods
    }

    /// <summary>
    /// Contains the group members of many dependency groups.
    /// </summary>
    public class ItemClassificationMembersCollection : IEnumerable<ItemClassificationMembers>, IDisposable
    {
        #region Constructor

        /// <summary>
        /// Creates a new instance of <see cref="ItemClassificationMembersCollection"/>.
        /// </summary>
        public ItemClassificationMembersCollection()
        {

        }

        #endregion // Constructor

        #region Fields

        private readonly List<ItemClassificationMembers> _list = new List<ItemClassificationMembers>();

        private bool updateRequired = false;

        #endregion // Fields

        #region Events

        ///<summary>Notify of changes to the collections</summary>
        public event EventHandler CollectionChanged;

        ///<summary>Notify of changes to the collections</summary>
        protected virtual void OnCollectionChanged(EventArgs e)
        {
            CollectionChanged?.Invoke(this, e);
        }

        ///<summary>Notify of changes to the update state</summary>
        public event EventHandler UpdateStateChanged;

        ///<summary>Notify of changes to the update state</summary>
        private void OnUpdateStateChanged(EventArgs e)
        {
            UpdateStateChanged?.Invoke(this, e);
        }

        #endregion // Events

        #region Properties

        /// <summary>
        /// Get or set the Update Required flag
        /// </summary>
        public bool UpdateRequired
        {
            get => updateRequired;
            set
            {
                // Unlike the group's setter, this one raises UpdateStateChanged on every
                // assignment, even when the value does not change.
                updateRequired = value;
                OnUpdateStateChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Reset the UpdateRequired flags
        /// </summary>
        public void ResetUpdateRequired()
        {
            // This clears the collection's flag and each group's flag without raising
            // UpdateStateChanged.
            updateRequired = false;
            foreach (var I in _list)
            {
                I.ResetUpdateRequired();
            }
        }

        /// <summary>
        /// Marks this collection as requiring an update when a group changes.
        /// </summary>
        private void Object_UpdateStateChanged(object sender, EventArgs e)
        {
            // A member change goes to its group, and the group's change comes here. That happens
            // only when the group's flag goes from false to true.
            UpdateRequired = true;
        }

        #endregion // Properties

        #region Methods

        #region Disposal Pattern

        private bool disposedValue;
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // The handlers are detached first so the notifications from Clear are not
                    // delivered during disposal.
                    if (CollectionChanged != null)
                        foreach (EventHandler eh in CollectionChanged.GetInvocationList().Cast<EventHandler>())
                            CollectionChanged -= eh;
                    if (UpdateStateChanged != null)
                        foreach (EventHandler eh in UpdateStateChanged.GetInvocationList().Cast<EventHandler>())
                            UpdateStateChanged -= eh;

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
        #endregion // Disposal Pattern

        #region Group Access Methods

        /// <summary>
        /// Adds a new group to the <see cref="ItemClassificationMembersCollection"/>.
        /// </summary>
        /// <param name="itemClassification">The dependency group to add.</param>
        public void Add(ItemClassificationMembers itemClassification, bool notify)
        {
            if (itemClassification == null) return;
            int val = itemClassification.ID;

            int mid, first = 0;
            int count = _list.Count, last = count;
            while (first < last)
            {
                mid = first + (last - first) / 2;
                if (_list[mid].ID < val)
                    first = mid + 1;
                else
                    last = mid;
            }
            // Group IDs must be unique. A second group with an existing ID is dropped without any
            // notice.
            if (first < count && _list[first].ID == val)
                return;     // Duplicate Members are not allowed!

            if (first == _list.Count)
                _list.Add(itemClassification);
            else
                _list.Insert(first, itemClassification);
            // The collection listens to each group it takes in, and it disposes the groups again
            // in Clear.
            itemClassification.UpdateStateChanged += Object_UpdateStateChanged;
            if (notify)
            {
                UpdateRequired = true;
                OnCollectionChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Clears the data from the group.
        /// </summary>
        public void Clear()
        {
            if (_list != null)
            {
                int COUNT = _list.Count;
                for (int i = 0; i < COUNT; i++)
                {
                    var M = _list[i];
                    if (M != null)
                    {
                        M.UpdateStateChanged -= Object_UpdateStateChanged;
                        M.Dispose();
                    }
                }
            }
            _list.Clear();
            UpdateRequired = true;
            OnCollectionChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Finds the <see cref="ItemClassificationMembers"/> of the given ID.
        /// </summary>
        /// <param name="ID">The dependency group ID to locate the <see cref="ItemClassificationMembers"/>.</param>
        /// <returns>The <see cref="ItemClassificationMembers"/> if it is found; otherwise <c>null</c>.</returns>
        public ItemClassificationMembers? Find(int ID)
        {
            // This binary search relies on the list being sorted by ID, which Add maintains.
            int mid, first = 0;
            int count = _list.Count, last = count;
            while (first < last)
            {
                mid = first + (last - first) / 2;
                if (_list[mid].ID < ID)
                    first = mid + 1;
                else
                    last = mid;
            }
            if (first < count && _list[first].ID == ID)
                return _list[first];
            return null;
        }

        /// <summary>
        /// Checks to see if the <see cref="ItemClassificationMembers"/> exists in the list.
        /// </summary>
        /// <param name="itemClassification">The <see cref="ItemClassificationMembers"/> to look for.</param>
        /// <returns><c>true</c> if it is found in the list; otherwise <c>false</c>.</returns>
        public bool Contains(ItemClassificationMembers? itemClassification)
        {
            // A match is by ID, so a different instance with the same ID counts as contained.
            return itemClassification != null && this.Find(itemClassification.ID) != null;
        }

        #endregion // Group Access Methods

        #region IEnumerable Implimentation

        /// <summary>
        /// Returns an <see cref="IEnumerator{T}"/> of the contained dependency groups.
        /// </summary>
        /// <returns>An enumerator over <see cref="ItemClassificationMembers"/>.</returns>
        public IEnumerator<ItemClassificationMembers> GetEnumerator()
        {
            // This is the live list's enumerator. Adding or clearing while enumerating makes the
            // next MoveNext throw InvalidOperationException.
            return _list.GetEnumerator();
        }

        /// <summary>
        /// Returns an <see cref="IEnumerator"/> of the contained dependency groups.
        /// </summary>
        /// <returns>An enumerator over <see cref="ItemClassificationMembers"/>.</returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        #endregion // IEnumerable Implimentation

        #endregion // Methods
    }
}
