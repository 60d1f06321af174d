/*
 * Stores named groups of overlay associations and keeps a collection of those groups ordered by
 * ID. An AssociationGroup holds an ID, a name, a filename and a list of Association objects. Its
 * drag methods pass each call on to every view of every association it holds. Changing a property
 * sets UpdateRequired, which raises UpdateStateChanged. AssociationGroupCollection subscribes to
 * that event on each group it adds, so a change in any group sets the collection's own
 * UpdateRequired. XML import appends groups in file order, so ReaderPostProcessing must sort them
 * before Contains, Find or Add(item, notify) can rely on their binary searches.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.Linq;

using SkiaSharp;

using EVRALIX.Project.Layout;
using EVRALIX.Xml;

namespace EVRALIX.Project.Overlays
{
    #region AssociationGroup

    // AssociationGroup stores the overlay annotation information for a marking in an image.
    public class AssociationGroup : IXmlReader, IDisposable
    {
        private string _name = string.Empty;
        private int _id;
        private string _filename = string.Empty;

        // Constructor
        public AssociationGroup()
        {
        }

        public AssociationGroup(int id, string name)
        {
            _id = id;
            _name = name;
        }

        public AssociationGroup(int id, string name, string filename)
        {
            _id = id;
            _name = name;
            _filename = filename;
        }


        // Dispose
        public void Dispose()
        {
            // Runs the shared cleanup path, then tells the GC that no finalizer pass is needed for
            // this object.
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        // Dispose method also used by derived classes
        public void Dispose(bool disposing)
        {
            // Unhooks every subscriber from both events so this group no longer holds references
            // to them; the Associations list is left as it is.
            if (disposing)
            {
                // remove event handlers
                if (UpdateStateChanged != null)
                    foreach (EventHandler d in from EventHandler d in UpdateStateChanged.GetInvocationList() select d)
                        UpdateStateChanged -= d;

                if (NameChanged != null)
                    foreach (EventHandler d1 in from EventHandler d1 in NameChanged.GetInvocationList() select d1)
                        NameChanged -= d1;
            }
        }

        // Update State Changed Event
        private bool updateRequired = false;
        /// <summary>
        /// Raised on every write to UpdateRequired, including writes of false; an
        /// AssociationGroupCollection holding this group listens here.
        /// </summary>
        public event EventHandler UpdateStateChanged;
        private void OnUpdateStateChanged(EventArgs e)
        {
            UpdateStateChanged?.Invoke(this, e);
        }



        // Name Changed Event
        public event EventHandler NameChanged;
        /// <summary>
        /// Protected so that derived classes can raise the name notification themselves.
        /// </summary>
        protected void OnNameChanged(EventArgs e)
        {
            NameChanged?.Invoke(this, e);
        }

        #region Properties

        // Group ID
        public int ID
        {
            get { return _id; }
            set
            {
                // Assigning the current value returns early, so no update flag is set and no event
                // is raised.
                if (_id == value)
                    return;

                _id = value;
                UpdateRequired = true;
            }
        }

        // Group Name
        public string Name
        {
            get { return _name; }
            set
            {
                if (_name == value)
                    return;

                _name = value;
                UpdateRequired = true;

                // Runs after UpdateRequired is set, so UpdateStateChanged subscribers are notified
                // before NameChanged subscribers.
                OnNameChanged(EventArgs.Empty);
            }
        }

        // Default Associated Filename (Usually a EVRALIX Image file, but can by any file type)
        // (e.g. on web pages these filenames reference the server filenames of the base images)
        public string Filename
        {
            get { return _filename; }
            set
            {
                if (_filename == value)
                    return;

                _filename = value;
                UpdateRequired = true;
            }
        }

        // Update Required flag switches to true if one of the Active parameters is changed. It must
        // be explicity changed to false.  Setting it to true will notify any UpdateStateChanged subcribers.

        public bool UpdateRequired
        {
            get { return updateRequired; }
            set
            {
                // The assignment always raises UpdateStateChanged, whether the new value is true
                // or false and whether or not it changed.
                updateRequired = value;
                OnUpdateStateChanged(EventArgs.Empty);
            }
        }

        // this is used for subclasses onlt, normally outside the subclass object set UpdateRequired equal to false instead of calling this method
        public void ResetUpdateRequired()
        {
            // Writes the backing field directly, so UpdateRequired becomes false without raising
            // UpdateStateChanged.
            updateRequired = false;
        }

        // Associated Vector collection
        public List<Association> Associations { get; private set; } = new();


        #endregion

        #region GroupDrag, GroupDragScale, TempGroupScale

        /// <summary>
        /// Moves all shapes in the group together by handing the same offset and layout to every
        /// view of every association.
        /// </summary>
        public void Drag(float x, float y, ImageViewLayout layout)
        {
            foreach (Association association in Associations)
                foreach (AssociationView vectorView in association.Views)
                    vectorView.Drag(x, y, layout);
        }

        /// <summary>
        /// Forwards one scale operation, built from a reference point, a position and drag amounts,
        /// to every view through its GroupDragScale method.
        /// </summary>
        public void DragScale(SKPoint scalePoint, float x, float y, float dragx, float dragy)
        {
            foreach (Association association in Associations)
                foreach (AssociationView vectorView in association.Views)
                    vectorView.GroupDragScale(scalePoint, x, y, dragx, dragy);
        }

        /// <summary>
        /// Same fan-out as DragScale, but it calls each view's TempGroupDragScale method.
        /// </summary>
        public void TempDragScale(SKPoint scalePoint, float x, float y, float dragx, float dragy)
        {
            foreach (Association association in Associations)
                foreach (AssociationView vectorView in association.Views)
                    vectorView.TempGroupDragScale(scalePoint, x, y, dragx, dragy);
        }
        #endregion

        #region Xml I/O

        /// <summary>
        /// Called once per child node. It writes the backing fields directly, so loading raises no
        /// events and leaves UpdateRequired unchanged. A missing Name or Filename text becomes an
        /// empty string.
        /// </summary>
        bool IXmlReader.Import(MlReader reader, string NodeName)
        {
            {
                if (NodeName.Equals("ID"))
                    _id = reader.ReadIntNodeValue(NodeName);
                else if (NodeName.Equals("Name"))
                    _name = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
                else if (NodeName.Equals("Filename"))
                    _filename = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
                else
                    return false;

                // Returning true marks the node as handled. Any other node name returns false
                // above.
                return true;
            }
        }


        public void WriteXml(XmlWriter writer)
        {
            // ID is always written. Name and Filename are left out when empty, and importing then
            // keeps their empty-string defaults, so a write and read round trip gives the same
            // values.
            writer.WriteStartElement("AssociationGroup");

            // ID
            writer.WriteElementString("ID", _id.ToString());

            // Name
            if (!string.IsNullOrEmpty(Name))
                writer.WriteElementString("Name", _name);

            // Filename
            if (!string.IsNullOrEmpty(Filename))
                writer.WriteElementString("Filename", _filename);

            writer.WriteEndElement();
        }
        #endregion

        public SKRect GetBounds()
        {
            // Each bound starts at the opposite extreme, so the first association's rectangle
            // replaces all four values.
            float minx = float.MaxValue;
            float maxx = float.MinValue;
            float miny = float.MaxValue;
            float maxy = float.MinValue;

            foreach (Association association in Associations)
            {
                // Takes the union of the association rectangles. For example, rectangles
                // (0,0,10,10) and (5,-2,20,8) give minx 0, miny -2, maxx 20 and maxy 10, which is
                // the rectangle (0,-2,20,10).
                SKRect bounds = association.GetBounds();

                if (bounds.Left < minx)
                    minx = bounds.Left;
                if (bounds.Right > maxx)
                    maxx = bounds.Right;
                if (bounds.Top < miny)
                    miny = bounds.Top;
                if (bounds.Bottom > maxy)
                    maxy = bounds.Bottom;
            }

            // With no associations, every bound keeps its start value, so the result is an empty
            // all-zero rectangle rather than an inverted one.
            if (minx == float.MaxValue || maxx == float.MinValue || miny == float.MaxValue || maxy == float.MinValue)
                return new SKRect();
            return new SKRect(minx, miny, maxx, maxy);
        }

        public Association AddNewAssociation(ViewLayout layout)
        {
            // Both layout selection references are cleared before the new association is built.
            layout.Selected = null;
            layout.Selectable = null;

            // create a new association
            Association association = new Association() { GroupID = ID, FillColor = new SKColor(255, 179, 179, 179) };
            // The association is added to this group first, then given one view carrying a single
            // Usage of type None and one default OverlayVector.
            Associations.Add(association);

            // create a new vector view
            AssociationView view = new AssociationView()
            {
                // create the associated usage
                Usages = { new Usage(UsageType.None, 0) }
            };
            // The view is added to the association before it gets its default vector.
            association.Views.Add(view);

            // add a single default vector for annotation
            view.Vectors.Add(new OverlayVector());

            // add new element to the view
            layout.View?.Overlay?.Associations.Add(association, true);

            // If the layout has no View or no Overlay, the association exists only in this group's
            // list.
            return association;
        }
    }
    #endregion

    #region AssociationGroupCollection
    // AssociationGroupCollection - a collection of association groups sorted by ID
    public class AssociationGroupCollection
             : IEnumerable<AssociationGroup>, IXmlReader, IXmlReaderPostProcessing, IDisposable
    {
        /// <summary>
        /// Lowest ID that NextID can return, even when the collection is empty or holds only
        /// smaller IDs.
        /// </summary>
        static readonly int MinimumID = 1000;

        #region Constructor, Dispose, and Private Members
        /// <summary>
        /// Kept in ascending ID order by Add and by ReaderPostProcessing; the binary searches below
        /// depend on that order.
        /// </summary>
        private readonly List<AssociationGroup> _list = new();

        // Constructor
        public AssociationGroupCollection()
        {
        }


        // Dispose
        public void Dispose()
        {
            // Same pattern as AssociationGroup.Dispose; this one also clears the group list.
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        // Dispose method also used by derived classes
        public void Dispose(bool disposing)
        {
            if (disposing)
            {
                // remove event handlers
                if (UpdateStateChanged != null)
                    foreach (EventHandler d in from EventHandler d in UpdateStateChanged.GetInvocationList() select d)
                        UpdateStateChanged -= d;

                // Subscriptions this collection made on its groups are not removed here; the
                // groups are only dropped from the list.
                if (CollectionChanged != null)
                    foreach (EventHandler d1 in from EventHandler d1 in CollectionChanged.GetInvocationList() select d1)
                        CollectionChanged -= d1;

                // Clearing the list drops the collection's references to the groups but does not
                // dispose them.
                _list.Clear();
            }
        }

        #endregion

        #region Events and Properties

        // Update State Changed Event
        private bool updateRequired = false;
        public event EventHandler UpdateStateChanged;
        private void OnUpdateStateChanged(EventArgs e)
        {
            UpdateStateChanged?.Invoke(this, e);
        }

        // Collection Changed Event
        public event EventHandler CollectionChanged;
        private void OnCollectionChanged(EventArgs e)
        {
            CollectionChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Set to true by Add (when notify is true), AddNew, both Remove methods and any group's
        /// UpdateStateChanged event.
        /// </summary>
        public bool UpdateRequired
        {
            get { return updateRequired; }
            set
            {
                updateRequired = value;
                OnUpdateStateChanged(EventArgs.Empty);
            }
        }
        #endregion

        #region Standard, Ordinal, and Alphabetical Access
        /// <summary>
        /// Ordinal access in ID order, not lookup by ID; use Find for that.
        /// </summary>
        public AssociationGroup this[int index]
        {
            get { return _list[index]; }
        }

        public int Count
        {
            get { return _list.Count; }
        }

        /// <summary>
        /// Passes through to the underlying list, so setting it below Count throws just as
        /// List&lt;T&gt; does.
        /// </summary>
        public int Capacity
        {
            get { return _list.Capacity; }
            set { _list.Capacity = value; }
        }
        #endregion

        #region Contains and Find
        public bool Contains(int ID)
        {
            // Lower-bound binary search. With IDs [1000, 1002, 1005] and a target of 1002, the
            // first probe i=1 sets upper to 1, the second probe i=0 sets lower to 1, and _list[1]
            // matches.
            int lower = 0;
            int count = _list.Count;
            int upper = count;

            while (lower < upper)
            {
                // Computing the midpoint as lower plus half the gap avoids the overflow that lower
                // + upper could cause.
                int i = lower + ((upper - lower) / 2);
                int comparitor = _list[i].ID;

                if (comparitor < ID)
                    lower = i + 1;
                else
                    upper = i;
            }

            // evaluate item at position
            if ((lower < count) && (_list[lower].ID == ID))
                return true;

            // item not here
            return false;

        }

        /// <summary>
        /// Matches by ID only, so a different object that has the same ID counts as contained.
        /// </summary>
        public bool Contains(AssociationGroup item)
        {
            return Contains(item.ID);
        }

        /// <summary>
        /// Uses the same lower-bound search as Contains and returns null when no group has the ID.
        /// </summary>
        public AssociationGroup? Find(int ID)
        {
            int lower = 0;
            int count = _list.Count;
            int upper = count;

            while (lower < upper)
            {
                int i = lower + ((upper - lower) / 2);
                int comparitor = _list[i].ID;

                if (comparitor < ID)
                    lower = i + 1;
                else
                    upper = i;
            }

            // evaluate item at position
            if ((lower < count) && (_list[lower].ID == ID))
                return _list[lower];

            // item not here
            return null;

        }
        #endregion

        #region Add and AddNew

        // Add a AssociationGroup to the collection
        public void Add(AssociationGroup group)
        {
            // This overload always notifies and ignores the result, so a rejected duplicate fails
            // silently.
            Add(group, true);
        }

        /// <summary>
        /// Finds the sorted insertion point, rejects a duplicate ID and otherwise inserts there.
        /// With IDs [1000, 1002, 1005], ID 1003 stops at index 2 and is inserted between 1002 and
        /// 1005.
        /// </summary>
        public bool Add(AssociationGroup item, bool notify)
        {
            int id = item.ID;

            int lower = 0;
            int count = _list.Count;
            int upper = count;

            while (lower < upper)
            {
                int i = lower + ((upper - lower) / 2);
                int comparitor = _list[i].ID;

                if (comparitor < id)
                    lower = i + 1;
                else
                    upper = i;
            }

            // Before Inserting check for a duplicate item (same ID = true)
            if ((lower < count) && (_list[lower].ID == id))
                return false;

            // The handler is attached only after the duplicate check passes, so a rejected group
            // is never subscribed.
            item.UpdateStateChanged += AsssociationGroup_UpdateStateChange;

            if (lower >= count)
                _list.Add(item);
            else
                _list.Insert(lower, item);


            // The notify flag only controls UpdateRequired; CollectionChanged is raised for every
            // successful insert.
            if (notify)
                UpdateRequired = true;

            OnCollectionChanged(EventArgs.Empty);

            return true;
        }

        // Add a AssociationGroup to the collection with the specified parameters
        public AssociationGroup AddNew(string name, List<Association>? associations)
        {
            // NextID is always larger than every existing ID, so appending at the end keeps the
            // list in sorted order without a search.
            AssociationGroup group = new AssociationGroup(NextID, name);

            if (associations != null)
            {
                // Each association passed in is changed in place to point to the new group, then
                // added to the group's list.
                foreach (Association association in associations)
                    association.GroupID = group.ID;

                group.Associations.AddRange(associations);
            }

            group.UpdateStateChanged += AsssociationGroup_UpdateStateChange;
            _list.Add(group);

            UpdateRequired = true;
            OnCollectionChanged(EventArgs.Empty);

            return group;
        }

        #endregion

        #region Next... Properties
        /// <summary>
        /// Returns the larger of MinimumID and the highest ID plus one. For example, IDs 1000 and
        /// 1007 give 1008, an empty list gives 1000, and a single ID of 5 still gives 1000. Gaps
        /// left by removed groups are not reused.
        /// </summary>
        public int NextID
        {
            get
            {
                int index = MinimumID;

                foreach (AssociationGroup g in _list)
                {
                    if (g.ID >= index)
                        index = g.ID + 1;
                }

                return index;
            }
        }

        /// <summary>
        /// Tries Group1, Group2 and so on, and returns the first name no group uses. For example,
        /// with Group1 and Group3 taken it returns Group2. Names are compared case-sensitively.
        /// </summary>
        public string NextDefaultName
        {
            get
            {
                int index = 0;
                bool dup = true;
                string name = string.Empty;

                while (dup)
                {
                    index += 1;
                    name = "Group" + (index).ToString();
                    dup = false;

                    // Each candidate name scans the whole list, so the cost grows with both the
                    // group count and the number of names taken.
                    foreach (AssociationGroup ag in _list)
                        if (ag.Name.Equals(name))
                        {
                            dup = true;
                            break;
                        }
                }

                return name;
            }
        }
        #endregion

        #region Remove and RemoveAt
        // Remove a AssociationGroup from the collection by object

        public bool Remove(AssociationGroup group)
        {
            // List.Remove matches by object equality, so unlike Contains(item) a different object
            // with the same ID is not removed.
            bool removed = _list.Remove(group);

            if (removed)
            {
                // Unhooked so that later edits to the removed group no longer set this
                // collection's UpdateRequired.
                group.UpdateStateChanged -= AsssociationGroup_UpdateStateChange;

                OnCollectionChanged(EventArgs.Empty);
                UpdateRequired = true;
            }

            return removed;
        }

        // Remove a AssociationGroup from the collection by list order
        public void RemoveAt(int index)
        {
            // The group is read before removal so its handler can still be detached; an
            // out-of-range index throws before anything changes.
            AssociationGroup group = _list[index];

            _list.RemoveAt(index);

            group.UpdateStateChanged -= AsssociationGroup_UpdateStateChange;

            OnCollectionChanged(EventArgs.Empty);

            UpdateRequired = true;
        }

        #endregion

        /// <summary>
        /// Any UpdateStateChanged from a member group, including one raised by setting the group's
        /// flag to false, sets this collection's flag to true.
        /// </summary>
        private void AsssociationGroup_UpdateStateChange(object? sender, EventArgs e)
        {
            UpdateRequired = true;
        }

        /// <summary>
        /// Yields groups in ID order; adding or removing groups during enumeration makes the list
        /// enumerator throw.
        /// </summary>
        public IEnumerator<AssociationGroup> GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        IEnumerator<AssociationGroup> IEnumerable<AssociationGroup>.GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        #region XmlReader

        /// <summary>
        /// Appends groups in file order with no sorting or duplicate check. Sorting happens in
        /// ReaderPostProcessing, and UpdateRequired and CollectionChanged are not raised while
        /// loading.
        /// </summary>
        bool IXmlReader.Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("AssociationGroup"))
            {
                // A group the reader returns as null is skipped. Groups added here get the update
                // handler attached.
                AssociationGroup? g = reader.ReadClassData<AssociationGroup>(NodeName);

                if (g != null)
                {
                    g.UpdateStateChanged += AsssociationGroup_UpdateStateChange;
                    _list.Add(g);
                }
            }
            else
                return false;

            return true;
        }

        /// <summary>
        /// Comparison used by ReaderPostProcessing to put the list in ascending ID order.
        /// </summary>
        private int SortByID(AssociationGroup g1, AssociationGroup g2)
        {
            return g1.ID.CompareTo(g2.ID);
        }

        public void WriteXml(XmlWriter writer)
        {
            // Writes the groups in list order, which is ascending ID order once the list is
            // sorted. Each group writes its own AssociationGroup element.
            writer.WriteStartElement("AssociationGroups");

            int length = _list.Count;

            for (int i = 0; i < length; i++)
            {
                _list[i].WriteXml(writer);
            }

            writer.WriteEndElement();
        }

        public void ReaderPostProcessing(MlReader reader)
        {
            // Restores the ascending ID order that the binary searches need after Import has
            // appended groups in file order. Duplicate IDs from the file are kept, and their
            // relative order is not guaranteed.
            _list.Sort(SortByID);
        }
        #endregion
    }
    #endregion
}
