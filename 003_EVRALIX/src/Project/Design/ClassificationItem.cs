using EVRALIX.Xml;
using System.Collections;
using System.Xml;

namespace EVRALIX.Project.Design
{
    /// <summary>
    /// Classification object, this specifies a unique ID, category and description and implements the ToString method.
    /// <para>It provides a common way to use classification information and pass it to the Asset library classification tagging controls.</para>
    /// </summary>
    public class ClassificationItem : IDisposable, IXmlReader, IXmlReaderPreProcess, IComparer
    {

        #region NotifyModificationState Implementation
        private bool updateRequired = false;

        /// <summary>
        /// Event, raised when the update state is changed.
        /// </summary>
        public event EventHandler UpdateStateChanged;
        /// <summary>
        /// Raises the <see cref="UpdateStateChanged"/> event.
        /// </summary>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnUpdateStateChanged(EventArgs e)
        {
            UpdateStateChanged?.Invoke(this, e);
        }
        #endregion

    

        #region Classification Properties
        /// <summary>
        /// ID, Index and ParentID default to -1 until assigned or loaded.
        /// </summary>
        private int _id = -1;
        /// <summary>
        /// The unique classification id.
        /// </summary>
        public int ID
        {
            get { return _id; }
            set
            {
                if (_id == value) return;

                _id = value;
                UpdateRequired = true;
            }
        }

        /// <summary>
        /// Display order: Compare sorts by Index, not by ID.
        /// </summary>
        private int _index = -1;
        /// <summary>
        /// The unique classification index.
        /// </summary>
        public int Index
        {
            get { return _index; }
            set
            {
                if (_index == value) return;

                _index = value;
                UpdateRequired = true;
            }
        }


        private string _name = string.Empty;
        /// <summary>
        /// The classification category.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set
            {
                // Strings are compared by value, so assigning an equal string leaves
                // UpdateRequired unchanged.
                if (_name == value) return;

                _name = value;
                UpdateRequired = true;
            }
        }

        /// <summary>
        /// This is the saved parent link. ParentItem below is the in-memory object link; it is not
        /// kept in step with this value and is not saved.
        /// </summary>
        private int _parentID = -1;
        /// <summary>
        /// The unique parent classification id.
        /// </summary>
        public int ParentID
        {
            get { return _parentID; }
            set
            {
                if (_parentID == value) return;

                _parentID = value;
                UpdateRequired = true;
            }
        }

        /// <summary>
        /// Gets or sets the parent item / parent classification useful when the parent ID might have been change and the full chain is not known.
        /// </summary>
        /// <value>
        /// The parent item.
        /// </value>
        public ClassificationItem ParentItem { get; set; }

        private Classification _parentClassification;

        /// <summary>
        /// Gets or sets the parent classification either from the local value or from the parent chain.
        /// </summary>
        /// <value>The parent classification.</value>
        public Classification ParentClassification
        {
            // Walks up the ParentItem links until one has a local classification, and gives null
            // when none does.
            get { return _parentClassification ?? (ParentItem == null ? null : ParentItem.ParentClassification); }
            set { _parentClassification = value; }
        }

        /// <summary>
        /// Gets the hierarchical name.
        /// </summary>
        /// <value>
        /// The hierarchical name.
        /// </value>
        public string HierarchicalName
        {
            get
            {
                // Only the direct parent's Name is prefixed, not its full path. A parent "Walls"
                // and an item "Brick" give "Walls|Brick"; a grandparent does not appear.
                return ParentItem != null ? ParentItem.Name + "|" + _name : _name;
            }
        }

        private string _attributeItemMatch = string.Empty;
        /// <summary>
        /// The Match attribute for IIM Maps.
        /// </summary>
        public string AttributeItemMatch
        {
            get { return _attributeItemMatch; }
            set
            {
                if (_attributeItemMatch == value) return;

                _attributeItemMatch = value;
                UpdateRequired = true;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="ClassificationItem" /> is modified.
        /// </summary>
        /// <value>
        ///   <c>true</c> if modified; otherwise, <c>false</c>.
        /// </value>
        public bool UpdateRequired
        {
            get { return updateRequired; }
            set
            {
                if (updateRequired != value)
                {
                    updateRequired = value;
                    OnUpdateStateChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Resets the update information.
        /// </summary>
        public void ResetUpdateRequired()
        {
            updateRequired = false;
        }

        /// <summary>
        /// Gets the child items of this item.
        /// </summary>
        /// <value>
        /// The child items.
        /// </value>
        public ClassificationItemDisplayCollection ChildItems { get; private set; } = new ClassificationItemDisplayCollection();

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ClassificationItem"/> class.
        /// </summary>
        public ClassificationItem()
        {
        }

        /// <summary>
        /// ParentID and AttributeItemMatch keep their defaults, and the item starts unmodified.
        /// </summary>
        internal ClassificationItem(int id, int index, string name)
        {
            _id = id;
            _index = index;
            _name = name;
        }
        #endregion
        #region IDispose
        private bool disposedValue;

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                   if(UpdateStateChanged != null)
                        foreach (EventHandler d in UpdateStateChanged.GetInvocationList().Cast<EventHandler>())
                            UpdateStateChanged -= d;
                }


                disposedValue = true;
            }
        }

        /// <summary>
        /// Releases all resources used by this <see cref="ClassificationItem"/> instance.
        /// </summary>
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
        #endregion

        #region IXmlReader
        /// <summary>
        /// Initializes the reader.
        /// </summary>
        /// <param name="reader">The reader.</param>
        public void InitializeReader(MlReader reader)
        {
            // The fields are set directly so that loading does not mark the item modified.
            _id = reader.ReadAttributeIntValue("ID");
            _index = reader.ReadAttributeIntValue("Index");
            _name = reader.ReadAttributeTextValue("Name");
            _parentID = reader.ReadAttributeIntValue("ParentID");
            _attributeItemMatch = reader.ReadAttributeTextValue("AttrMatch");
        }

        /// <summary>
        /// Imports the specified reader.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="NodeName">Name of the node.</param>
        /// <returns></returns>
        public bool Import(MlReader reader, string NodeName)
        {
            return false;
        }

        #endregion

        #region IXmlWriter
        /// <summary>
        /// Writes the content of this object as an XML stream.
        /// </summary>
        /// <param name="writer">The writer.</param>
        public void WriteXml(System.Xml.XmlWriter writer)
        {
            writer.WriteStartElement("ClassificationItem");
            writer.WriteAttributeString("ID", _id.ToString());
            writer.WriteAttributeString("Index", _index.ToString());
            writer.WriteAttributeString("Name", _name);
            writer.WriteAttributeString("ParentID", _parentID.ToString());
            writer.WriteAttributeString("AttrMatch", _attributeItemMatch);
            writer.WriteEndElement();
        }
        #endregion

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // Displayed text carries the direct parent's name as a prefix.
            return HierarchicalName;
        }

        /// <summary>
        /// Compares two classification items
        /// </summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <returns></returns>
        public int Compare(object? x, object? y)
        {
            // The as casts treat any object that is not a ClassificationItem the same as null.
            ClassificationItem? Item2 = y as ClassificationItem;
            ClassificationItem? Item1 = x as ClassificationItem;

            // Nulls sort after items, and two nulls compare equal.
            if (Item1 == null)
                return (Item2 == null) ? 0 : 1;

            // Ascending by Index: Index 2 against Index 5 gives a negative result.
            return Item2 == null ? -1 : Item1.Index.CompareTo(Item2.Index);
        }

        /// <summary>
        /// Normalizes the display.
        /// </summary>
        public void NormalizeDisplay()
        {
            // Each level's child indices are normalized before its children recurse into their own
            // children, depth first.
            ChildItems.NormalizeIndex();

            foreach( ClassificationItem item in  ChildItems )
            {
                item.NormalizeDisplay();
            }
        }
    }
}
