/*
 * An abstract report data field: a named, described value with a source kind, an entity reference,
 * list selection and sort settings, and child fields held in a DataFieldCollection. Each property
 * setter that changes a value sets UpdateRequired, and that setter raises UpdateStateChanged so an
 * owning collection can mark itself dirty, while ResetUpdateRequired clears the flag silently.
 * Import fills the backing fields from XML one node at a time without touching UpdateRequired.
 * WriteXml emits a Field element whose Source attribute lets DataFieldCollection pick the subclass
 * when reading back. Subclasses supply FillValue and Clone, and copying children relies on Clone.
 */
using EVRALIX.DataConverters.MSWordReports.Enums;
using EVRALIX.Workbench;
using EVRALIX.Xml;
using System;
using System.Linq;
using System.Xml;

namespace EVRALIX.DataConverters.MSWordReports
{

    public abstract class DataField : IXmlReader, IDisposable
    {
        #region Fields
        /// <summary>
        /// Cached hash of _name, kept in step by every constructor, the Name setter and Import.
        /// DataFieldCollection orders and binary-searches its lookup list by this value.
        /// string.GetHashCode can differ between runs, so it is always recomputed and never written
        /// to XML.
        /// </summary>
        private int _hashCode;
        private string _name;
        private string _description;
        private string _value;
        private string _attributeName;
        private DataFieldSource _source;
        private int _entityID;
        private DataFieldEntityField _entityField;
        private DataSelection _listItemSelection;
        private DataFieldListSortBy _sortBy;


        private bool _updateRequired = false;

        #endregion // Fields

        #region Events

        public event EventHandler UpdateStateChanged;
        protected void OnUpdateStateChanged(EventArgs e)
        {
            UpdateStateChanged?.Invoke(this, e);
        }
        #endregion // Events

        #region Properties

        public int HashCode { get { return _hashCode; } }
        public string Name
        {
            get { return _name; }
            set
            {
                // Renaming a field already held in a DataFieldCollection changes its HashCode
                // without moving it, so that collection's lookup list keeps its old order until
                // its Sort runs.
                if (_name == value) { return; }
                _name = value;
                _hashCode = value.GetHashCode();
                UpdateRequired = true;
            }
        }

        public string Description
        {
            get { return _description; }
            set
            {
                if (_description == value) { return; }
                _description = value;
                UpdateRequired = true;
            }
        }

        public string Value
        {
            get { return _value; }
            set
            {
                if (_value == value) { return; }
                _value = value;
                UpdateRequired = true;
            }
        }

        public string AttributeName
        {
            get { return _attributeName; }
            set
            {
                if (_attributeName == value) { return; }
                _attributeName = value;
                UpdateRequired = true;
            }
        }

        public virtual DataFieldSource Source
        {
            get { return _source; }
            set
            {
                if (_source == value) { return; }
                _source = value;
                UpdateRequired = true;
            }
        }

        public int EntityID
        {
            get { return _entityID; }
            set
            {
                if (_entityID == value) { return; }
                _entityID = value;
                UpdateRequired = true;
            }
        }

        /// <summary>
        /// Unlike the other settings, assigning this does not set UpdateRequired, and neither
        /// Import nor WriteXml handles it.
        /// </summary>
        public object? SelectedEntity { get; set; }

        public DataFieldEntityField EntityField
        {
            get { return _entityField; }
            set
            {
                if (_entityField == value) { return; }
                _entityField = value;
                UpdateRequired = true;
            }
        }

        public DataSelection ListItemSelection
        {
            get { return _listItemSelection; }
            set
            {
                if (_listItemSelection == value) { return; }
                _listItemSelection = value;
                UpdateRequired = true;
            }
        }

        public DataFieldListSortBy SortBy
        {
            get { return _sortBy; }
            set
            {
                if (_sortBy == value) { return; }
                _sortBy = value;
                UpdateRequired = true;
            }
        }


        /// <summary>
        /// Raises UpdateStateChanged on every assignment, including false and unchanged values;
        /// ResetUpdateRequired is the way to clear the flag without notifying subscribers.
        /// </summary>
        public bool UpdateRequired
        {
            get { return _updateRequired; }
            set
            {
                _updateRequired = value;
                OnUpdateStateChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Only to be called by parent directly.
        /// </summary>
        public void ResetUpdateRequired()
        {
            _updateRequired = false;
        }

        public WorkbenchDiagnostic? Diagnostic { get; set; }
        public DataField? Parent { get; set; }
        public DataFieldCollection Fields { get; private set; } = new DataFieldCollection();

        public object? TemplateObject { get; set; }



        #endregion // Properties

        #region Methods

        public DataField()
        {
            _name = string.Empty;
            // Hashing the empty name keeps HashCode consistent with Name from the start.
            _hashCode = _name.GetHashCode();
            _description = string.Empty;
            _value = string.Empty;
            _attributeName = string.Empty;
            _source = DataFieldSource.Unknown;
            _entityID = -1;
            SelectedEntity = null;
            _entityField = DataFieldEntityField.Unknown;
            _listItemSelection = DataSelection.AllParentItems;
            _sortBy = DataFieldListSortBy.Original;
        }
        public DataField(string name, string description)
        {
            _name = name;
            _hashCode = _name.GetHashCode();
            _description = description;
            _value = string.Empty;
            _attributeName = string.Empty;
            _source = DataFieldSource.Unknown;
            _entityID = -1;
            SelectedEntity = null;
            _entityField = DataFieldEntityField.Unknown;
            _listItemSelection = DataSelection.AllParentItems;
            _entityField = DataFieldEntityField.Unknown;
            _sortBy = DataFieldListSortBy.Original;
        }

        /// <summary>
        /// Copies every setting and deep-copies the children through each child's Clone, while
        /// SelectedEntity refers to the same object as the source. The copy starts with
        /// UpdateRequired false and with no subscribers.
        /// </summary>
        public DataField(DataField field)
        {
            _name = field._name;
            _hashCode = _name.GetHashCode();
            _description = field._description;
            _value = field._value;
            _attributeName = field._attributeName;
            _source = field._source;
            _entityID = field._entityID;
            SelectedEntity = field.SelectedEntity;
            _entityField = field._entityField;
            _listItemSelection = field._listItemSelection;
            _entityField = field._entityField;
            _sortBy = field._sortBy;
            foreach (DataField item in field.Fields)
            {
                Fields.Add(item.Clone());
            }
        }

        #region IDisposable Support
        private bool disposedValue;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Detaches every UpdateStateChanged subscriber, such as an owning collection's handler, so
        /// later changes no longer reach it; disposedValue makes repeated calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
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
                }
                disposedValue = true;
            }
        }
        #endregion // IDisposable Support

        /// <summary>
        /// Handles one child element of a Field element and returns false for any name it does not
        /// recognize. Values go straight into the backing fields, so loading neither sets
        /// UpdateRequired nor raises UpdateStateChanged, and a null text value becomes an empty
        /// string.
        /// </summary>
        public virtual bool Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("Name"))
            {
                _name = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
                // The hash is refreshed here because the Name setter, which normally does it, is
                // bypassed.
                _hashCode = _name.GetHashCode();
            }
            else if (NodeName.Equals("Description"))
            {
                _description = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("Source"))
            {
                // If the text does not parse, the current source is kept; EntityField,
                // ListItemSelection and SortBy below behave the same way.
                if (DataFieldSourceClass.TryParse(reader.ReadTextNodeValue(NodeName) ?? string.Empty, out DataFieldSource dataParmSource))
                {
                    _source = dataParmSource;
                }
            }
            else if (NodeName.Equals("Value"))
            {
                _value = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("AttributeName"))
            {
                _attributeName = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("EntityID"))
            {
                _entityID = reader.ReadIntNodeValue(NodeName);
            }
            else if (NodeName.Equals("EntityField"))
            {
                if (DataFieldEntityFieldClass.TryParse(reader.ReadTextNodeValue(NodeName) ?? string.Empty, out DataFieldEntityField value))
                {
                    _entityField = value;
                }
            }
            else if (NodeName.Equals("ListItemSelection"))
            {
                if (DataSelectionClass.TryParse(reader.ReadTextNodeValue(NodeName) ?? string.Empty, out DataSelection value))
                {
                    _listItemSelection = value;
                }
            }
            else if (NodeName.Equals("SortBy"))
            {
                if (DataFieldListSortByClass.TryParse(reader.ReadTextNodeValue(NodeName) ?? string.Empty, out DataFieldListSortBy value))
                {
                    _sortBy = value;
                }
            }
            else { return false; }
            return true;
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("Field");
            // Source is written as an attribute because DataFieldCollection.Import reads it before
            // a field exists, to choose which subclass to construct.
            writer.WriteAttributeString("Source", DataFieldSourceClass.ToXmlString(Source));
            WriteXmlElements(writer);
            writer.WriteEndElement();
        }

        /// <summary>
        /// The base writes only Name and Description; an override can add further elements inside
        /// the same Field element.
        /// </summary>
        protected virtual void WriteXmlElements(XmlWriter writer)
        {
            writer.WriteElementString("Name", _name);
            writer.WriteElementString("Description", _description);
        }
        #endregion // Methods

        public abstract bool FillValue(DataFields.DataFieldRange? bookmark);
        /// <summary>
        /// The copy constructor and TRDDefinition's template constructor both add the result to
        /// another collection, so Clone has to return a new instance.
        /// </summary>
        public abstract DataField Clone();
    }
}
