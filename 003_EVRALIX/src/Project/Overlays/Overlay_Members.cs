/*
 * Holds an overlay's state and its change tracking: version, scale, page, associations,
 * annotations, association groups and popup message references. The version, associations,
 * association groups and popup messages are all subscribed to one handler that sets
 * UpdateRequired. Each assignment to UpdateRequired raises the overlay's own UpdateStateChanged,
 * so a change in any of them reaches listeners as a single dirty flag. Dispose undoes those
 * subscriptions, disposes the children and drops every listener. The message reference collection
 * keeps items ordered by MessageID so that lookups and inserts can use a binary search.
 */
using EVRALIX.Draw;
using EVRALIX.Project.Types;
using EVRALIX.Xml;
using System;
using System.Collections.Generic;

namespace EVRALIX.Project.Overlays
{
    public sealed partial class Overlay : IXmlReader, IXmlReaderPostProcessing, IXmlReaderPreProcess, IDisposable
    {
        /// <summary>
        /// Raised on every assignment to UpdateRequired, even when the value is false or unchanged;
        /// ResetUpdateRequired writes the field directly and so raises nothing.
        /// </summary>
        public event EventHandler UpdateStateChanged;

        private void OnUpdateStateChanged(EventArgs e) {
            UpdateStateChanged?.Invoke(this, e);
            }

        /// <summary>
        /// Moves the change subscription from the old version object to the new one, so only the
        /// current version can mark the overlay dirty; assigning the same instance does nothing.
        /// </summary>
        public DiagMLVersion Version
            {
            get {
                return version;
                }
            set {
                if (version != value) {
                    if (version != null) version.UpdateStateChanged -= Object_UpdateStateChanged;
                    version = value;
                    if (version != null) version.UpdateStateChanged += Object_UpdateStateChanged;
                    UpdateRequired = true;
                    }
                }
            }
        /// <summary>
        /// The default instance is hooked up by Initialize, which both constructors call.
        /// </summary>
        DiagMLVersion version = new DiagMLVersion();

        public Scale OverlayScale
            {
            get {
                return overlayScale;
                }
            set {
                if (overlayScale != value) {
                    overlayScale = value;
                    UpdateRequired = true;
                    }
                }
            }
        /// <summary>
        /// Used when the file has no Scale element; FoundScale tells callers whether this default
        /// is still in effect.
        /// </summary>
        Scale overlayScale = new Scale(10000.0F, 10000.0F);

        /// <summary>
        /// The setter notifies whatever the old value was, so setting false also raises
        /// UpdateStateChanged.
        /// </summary>
        public bool UpdateRequired
            {
            get {
                return updateRequired;
                }
            set {
                updateRequired = value;
                OnUpdateStateChanged(EventArgs.Empty);
                }
            }
        private bool updateRequired;

        public int Page { get; set; } = 1;

        public AssociationCollection Associations { get; private set; } = new AssociationCollection();

        public List<Annotation> Annotations { get; private set; } = new List<Annotation>();

        public AssociationGroupCollection AssociationGroups { get; private set; } = new AssociationGroupCollection();

        public OverlayMessageReferenceCollection PopupMessages { get; private set; } = new OverlayMessageReferenceCollection();

        public string Filename { get; private set; } = string.Empty;

        /// <summary>
        /// True only after Import has read a Scale element; Initialize clears it.
        /// </summary>
        public bool FoundScale => foundScale;

        public OverlayReference Reference { get; set; } = null;

        private bool foundScale = false;

        public Overlay()
            {
            Initialize();
            }

        /// <summary>
        /// Page is assigned after Initialize because Initialize resets Page to 1.
        /// </summary>
        public Overlay(int page)
            {
            Initialize();
            Page = page;
            }

        /// <summary>
        /// Hooks the children's change events and resets page, reference and the scale flag;
        /// annotations are not hooked, so changes inside them do not set UpdateRequired.
        /// </summary>
        public void Initialize()
            {
            version.UpdateStateChanged += Object_UpdateStateChanged;
            Associations.UpdateStateChanged += Object_UpdateStateChanged;
            AssociationGroups.UpdateStateChanged += Object_UpdateStateChanged;
            PopupMessages.UpdateStateChanged += Object_UpdateStateChanged;
            Page = 1;
            Reference = null;
            foundScale = false;
            }

        /// <summary>
        /// Shared by the version, associations, association groups and popup messages; any of them
        /// reporting a change marks the whole overlay dirty.
        /// </summary>
        private void Object_UpdateStateChanged(object sender, EventArgs e)
            {
            UpdateRequired = true;
            }

        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
            }

        /// <summary>
        /// Each subscription is removed before the child is disposed, so disposal cannot call back
        /// into this overlay; the final loop removes every listener so a disposed overlay keeps no
        /// references to them.
        /// </summary>
        public void Dispose(bool disposing) {
            if (disposing) {
                if (version != null) {
                    version.UpdateStateChanged -= Object_UpdateStateChanged;
                    Version.Dispose();
                    }

                if (Associations != null) {
                    Associations.UpdateStateChanged -= Object_UpdateStateChanged;
                    foreach (Association association in Associations)
                        association.Dispose();
                    }

                if (AssociationGroups != null) {
                    AssociationGroups.UpdateStateChanged -= Object_UpdateStateChanged;
                    AssociationGroups.Dispose();
                    }

                if (Annotations != null)
                    foreach (Annotation annotation in Annotations)
                        annotation.Dispose();

                if (PopupMessages != null) {
                    PopupMessages.UpdateStateChanged -= Object_UpdateStateChanged;
                    PopupMessages.Dispose();
                    }

                if (UpdateStateChanged != null)
                    foreach (EventHandler handler in UpdateStateChanged.GetInvocationList())
                        UpdateStateChanged -= handler;
                }
            }
        }

    /// <summary>
    /// Kept sorted ascending by MessageID; Add refuses a second reference with the same ID, and
    /// Contains and Find rely on that order.
    /// </summary>
    public class OverlayMessageReferenceCollection : IEnumerable<OverlayMessageReference>, IXmlReader, IXmlReaderPostProcessing, IDisposable
        {
        public event System.EventHandler UpdateStateChanged;

        private void OnUpdateStateChanged(System.EventArgs e) {
            UpdateStateChanged?.Invoke(this, e);
            }

        /// <summary>
        /// Raised by Add, Remove and RemoveAt, but not by XML import or the post-read sort.
        /// </summary>
        public event System.EventHandler CollectionChanged;

        private void OnCollectionChanged(System.EventArgs e) {
            CollectionChanged?.Invoke(this, e);
            }

        public bool UpdateRequired
            {
            get {
                return updateRequired;
                }
            set {
                updateRequired = value;
                OnUpdateStateChanged(EventArgs.Empty);
                }
            }
        private bool updateRequired;

        private readonly List<OverlayMessageReference> _list = new List<OverlayMessageReference>();

        public OverlayMessageReferenceCollection()
            {
            _list = new List<OverlayMessageReference>();
            }

        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
            }

        public void Dispose(bool disposing) {
            if (disposing) {
                if (UpdateStateChanged != null)
                    foreach (EventHandler handler in UpdateStateChanged.GetInvocationList())
                        UpdateStateChanged -= handler;

                if (CollectionChanged != null)
                    foreach (EventHandler handler in CollectionChanged.GetInvocationList())
                        CollectionChanged -= handler;

                _list.Clear();
                }
            }

        /// <summary>
        /// Indexes into ID order, not insertion order.
        /// </summary>
        public OverlayMessageReference this[int index] => _list[index];

        public int Count => _list.Count;

        public int Capacity
            {
            get { return _list.Capacity; }
            set {_list.Capacity = value; }
            }

        /// <summary>
        /// Lower-bound binary search: min ends at the first index whose ID is not less than
        /// messageID. For IDs [3,7,9] and a search for 7, max drops to 1, then min rises to 1, and
        /// _list[1] is 7, so the result is true; a search for 10 ends with min 3, equal to the
        /// count, so the result is false.
        /// </summary>
        public bool Contains(int messageID) {
            int min = 0, mid;
            int max = _list.Count, nMax = max;

            while (min < max) {
                mid = min + (max - min) / 2;
                if (_list[mid].MessageID < messageID) min = mid + 1;
                else max = mid;
                }

            return (min < nMax && _list[min].MessageID == messageID);
            }

        /// <summary>
        /// Matches by ID only, so a different instance with the same MessageID also counts as
        /// contained.
        /// </summary>
        public bool Contains(OverlayMessageReference messageReference) {
            return Contains(messageReference.MessageID);
            }

        public bool Contains(EVRALIX.Workbench.PopupMessages.Message message) {
            return Contains(message.ID);
            }

        /// <summary>
        /// Same lower-bound search as Contains; returns the stored instance or null.
        /// </summary>
        public OverlayMessageReference Find(int messageID) {
            int min = 0, mid;
            int max = _list.Count, nMax = max;

            while (min < max) {
                mid = min + (max - min) / 2;
                if (_list[mid].MessageID < messageID) min = mid + 1;
                else max = mid;
                }

            return (min < nMax && _list[min].MessageID == messageID) ? _list[min] : null;
            }

        // Add does not allow duplicate references to same message
        public void Add(OverlayMessageReference messageReference)
            {
            Add(messageReference, true);
            }

        /// <summary>
        /// Returns false and changes nothing when the ID is already present. Otherwise it inserts
        /// at the lower bound, so for [3,7,9] a new ID 8 lands at index 2. When notify is false
        /// UpdateRequired is left alone, but CollectionChanged is still raised.
        /// </summary>
        public bool Add(OverlayMessageReference messageReference, bool notify)
            {
            int messageID = messageReference.MessageID;
            int min = 0, mid;
            int max = _list.Count, nMax = max;

            while (min < max) {
                mid = min + (max - min) / 2;
                if (_list[mid].MessageID < messageID) min = mid + 1;
                else max = mid;
                }

            if (min < nMax && _list[min].MessageID == messageID)
                return false;

            // The collection subscribes to the item before storing it, so later edits to the item
            // mark the collection dirty.
            messageReference.UpdateStateChanged += Message_UpdateStateChange;
            // min equal to the old count means the new ID is greater than every stored one, so it
            // is appended.
            if (min >= nMax) _list.Add(messageReference);
            else _list.Insert(min, messageReference);

            if (notify) UpdateRequired = true;
            OnCollectionChanged(EventArgs.Empty);
            return true;
            }

        /// <summary>
        /// Removal uses the list's default equality, not the MessageID. Events fire and the item's
        /// subscription is removed only when an item was actually found.
        /// </summary>
        public bool Remove(OverlayMessageReference messageReference)
            {
            bool removed = _list.Remove(messageReference);
            if (removed)
                {
                messageReference.UpdateStateChanged -= Message_UpdateStateChange;
                OnCollectionChanged(EventArgs.Empty);
                UpdateRequired = true;
            }
            return removed;
            }

        /// <summary>
        /// An invalid index throws from the indexer before the list or any subscription is touched.
        /// </summary>
        public void RemoveAt(int index)
            {
            OverlayMessageReference messageReference = _list[index];

            _list.RemoveAt(index);
            messageReference.UpdateStateChanged -= Message_UpdateStateChange;
            OnCollectionChanged(EventArgs.Empty);
            UpdateRequired = true;
            }

        /// <summary>
        /// Turns an item change into a collection change, which Overlay's shared handler turns into
        /// an overlay change.
        /// </summary>
        private void Message_UpdateStateChange(object sender, System.EventArgs e)
            {
            UpdateRequired = true;
            }

        public IEnumerator<OverlayMessageReference> GetEnumerator()
            {
            return _list.GetEnumerator();
            }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
            return _list.GetEnumerator();
            }
        
        IEnumerator<OverlayMessageReference> IEnumerable<OverlayMessageReference>.GetEnumerator() {
            return _list.GetEnumerator();
            }

        #region IXmlReader Members

        /// <summary>
        /// Returns false for any node other than MessageReference so the reader can deal with it; a
        /// null read result is skipped. Importing sets no dirty flag.
        /// </summary>
        bool IXmlReader.Import(MlReader reader, string NodeName)
            {
            if (NodeName.Equals("MessageReference")) {
                OverlayMessageReference messageReference
                    = reader.ReadClassData<OverlayMessageReference>(NodeName);
                // Appended without sorting. ReaderPostProcessing sorts by ID once
                // all references are read.
                if (messageReference != null) {
                    messageReference.UpdateStateChanged += Message_UpdateStateChange;
                    _list.Add(messageReference);
                    }
                }
            else return false;
            return true;
            }

        private int SortByID(OverlayMessageReference m1, OverlayMessageReference m2)
            {
            return m1.MessageID.CompareTo(m2.MessageID);
            }

        /// <summary>
        /// Writes the Messages element that Overlay.Import looks for, with the references in their
        /// current ID order.
        /// </summary>
        public void WriteXml(System.Xml.XmlWriter writer)
            {
            writer.WriteStartElement("Messages");
            int capacity = _list.Count;
            for (int index = 0; index < capacity; index++)
                _list[index].WriteXml(writer);
            writer.WriteEndElement();
            }

        #endregion

        #region IXmlReaderPostProcessing Members

        /// <summary>
        /// Restores the ID order that the binary searches need after unsorted appends during
        /// import; duplicate IDs read from a file are kept.
        /// </summary>
        public void ReaderPostProcessing(MlReader reader)
            {
            _list.Sort(SortByID);
            }

        #endregion
        }
    }
