/*
 * Keeps a named set of integer IDs that selects design items, functions or failure modes, and
 * turns that set into root-failure IDs for subset calculations. The IDs live in one list that Add
 * keeps in ascending order without duplicates, so Add, Contains and Remove can use binary search
 * on it. A set is either edited by hand (explicit selection) or rebuilt by Compile, which scans
 * the project design for entities that carry a given attribute name and value. AddSelectionSet,
 * SubtractSelectionSet and IntersectSelectionSet expand the stored IDs into function or
 * failure-mode IDs and merge them into a list the caller supplies. The set persists both as XML,
 * where enum values are written as their StringValue text, and in a versioned binary layout whose
 * read and write order must match.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using EVRALIX.Project.Design;
using EVRALIX.Collections;
using EVRALIX.Xml;
using EVRALIX.Project.Types;
using EVRALIX.Serialization;
using EVRALIX.Enums;

namespace EVRALIX.Project.Subsets
{
    /// <summary>
    /// Maps SelectionSetCompileType members to the text stored in XML and to the text shown to
    /// users, both read from attributes on the enum fields.
    /// </summary>
    public static class SelectionSetCompileTypeExtensions
    {
        /// <summary>
        /// Uses reflection to find the enum field named by val and returns its StringValue
        /// attribute. An undefined numeric value has no matching field, so it returns an empty
        /// string, and a field without the attribute also gives an empty string.
        /// </summary>
        public static string ToXmlString(this SelectionSetCompileType val)
        {
            System.Reflection.FieldInfo fi = val.GetType().GetField(val.ToString());
            if (fi == null) return string.Empty;
            EVRALIX.Enums.StringValueAttribute[] attributes = (EVRALIX.Enums.StringValueAttribute[])fi.GetCustomAttributes(typeof(EVRALIX.Enums.StringValueAttribute), false);
            if (attributes.Length == 0) return "";
            return attributes[0].StringValue;
        }

        /// <summary>
        /// Works the same way as ToXmlString but reads the DisplayValue attribute, so it returns an
        /// empty string for undefined values and for members that have no display text.
        /// </summary>
        public static string ToDisplayValue(this SelectionSetCompileType val)
        {
            System.Reflection.FieldInfo fi = val.GetType().GetField(val.ToString());
            if (fi == null) return string.Empty;
            EVRALIX.Enums.DisplayValueAttribute[] attributes = (EVRALIX.Enums.DisplayValueAttribute[])fi.GetCustomAttributes(typeof(EVRALIX.Enums.DisplayValueAttribute), false);
            if (attributes.Length == 0)  return "";
            return attributes[0].DisplayValue;
        }
    }
    
    /// <summary>
    /// Turns XML text back into a SelectionSetCompileType by matching it against each member's
    /// ToXmlString value.
    /// </summary>
    public static class SelectionSetCompileTypeClass
    {
        /// <summary>
        /// Checks every enum member in turn and returns the first one whose XML string equals s,
        /// using ordinal, case-sensitive comparison. A null s never matches. An empty s matches the
        /// first member that has no StringValue attribute, if there is one.
        /// </summary>
        public static bool TryParseString(string s, out SelectionSetCompileType result)
        {
            foreach (SelectionSetCompileType enumVal in Enum.GetValues(typeof(SelectionSetCompileType)))
            {
                if (enumVal.ToXmlString().Equals(s))
                {
                    result = enumVal;
                    return true;
                }
            }
            // When nothing matches, result is set to ExplicitSelection and the method returns
            // false. Import checks that return value, so an unknown CompileType text leaves the
            // set's current compile type unchanged.
            result = SelectionSetCompileType.ExplicitSelection;
            return false;
        }
    }


    /// <summary>
    /// A subset whose members are stored as plain IDs. What those IDs refer to depends on ItemType,
    /// and CompileType decides whether the list is maintained by hand or recomputed from attribute
    /// matches.
    /// </summary>
    public class SelectionSet : AbstractSubset, IDisposable, IXmlReader, IXmlReaderPreProcess, IDSISerializer, IEnumerable<int>
    {
        #region Constants

        // Private variables
        private static readonly Int16 FILEVER = 100;

        #endregion Constants

        #region Fields

        // Private variables
        private readonly List<int> _list;
        /// <summary>
        /// Chooses which design collection Compile scans, and decides how the three set operations
        /// turn each stored ID into function or failure-mode IDs.
        /// </summary>
        private SelectionSetItemType _itemType;
        /// <summary>
        /// With ExplicitSelection the list is the data itself: Compile leaves it alone and WriteXml
        /// saves it. With any other value, Compile rebuilds the list from the design.
        /// </summary>
        private SelectionSetCompileType _compileType;
        /// <summary>
        /// The attribute template name that Compile compares against Attr.Template.Name. The
        /// comparison is ordinal and case-sensitive.
        /// </summary>
        private string _attributeName;
        /// <summary>
        /// The text that a matching attribute's ToString must equal exactly. Blank attribute
        /// strings are rejected before this comparison, so an empty or whitespace value never
        /// selects anything.
        /// </summary>
        private string _attributeValue;

        #endregion Fields

        #region Properties

        // Public variables
        public SelectionSetItemType ItemType
        {
            get { return _itemType; }
            set
            {
                // Setting the value it already holds returns early, so UpdateRequired is only
                // raised by a real change.
                if (_itemType == value) return;
                _itemType = value;
                UpdateRequired = true;
            }
        }

        public SelectionSetCompileType CompileType
        {
            get { return _compileType; }
            set
            {
                // Like ItemType, a change only marks the set as needing an update. It does not
                // rerun Compile, so the list keeps its old contents until Compile is called.
                if (_compileType == value) return;
                _compileType = value;
                UpdateRequired = true;
            }
        }

        public string AttributeName
        {
            get { return _attributeName; }
            set
            {
                // The == operator compares strings by value, so assigning equal text does not set
                // UpdateRequired.
                if (_attributeName == value) return;

                _attributeName = value;
                UpdateRequired = true;
            }
        }

        public string AttributeValue
        {
            get { return _attributeValue; }
            set
            {
                // Changing the match value does not touch the list. Compile must run before the
                // new value affects the membership.
                if (_attributeValue == value) return;

                _attributeValue = value;
                UpdateRequired = true;
            }
        }

        #endregion Properties
        #region Local Methods
        #endregion Local Methods
        #region Constructors

        /// <summary>
        /// The list starts empty and both attribute strings start empty. _itemType and _compileType
        /// keep the enum member whose value is zero until a reader or property sets them.
        /// </summary>
        public SelectionSet()
        {
            _list = [];
            _attributeName = string.Empty;
            _attributeValue = string.Empty;
        }

        /// <summary>
        /// Passes id, name and description to the base subset and sets the item and compile types
        /// directly, which does not raise UpdateRequired.
        /// </summary>
        internal SelectionSet(int id, string name, string description, SelectionSetItemType itemType, SelectionSetCompileType compileType) : base(id, name, description)
        {
            _list = [];
            _itemType = itemType;
            _compileType = compileType;
            _attributeName = string.Empty;
            _attributeValue = string.Empty;
        }
        #endregion Constructors
        #region Event Handlers

        private void ItemIDs_ItemRemoved(object sender, Events.ItemIDHandlerArgs e)
        {
        }

        #endregion Event Handlers
        #region Local Methods

        /// <summary>
        /// Inserts item at the position the search finds, which keeps the list ascending. For
        /// example, adding 7 to [2,5,9] ends the search with low = 2, where 9 sits, so 7 is
        /// inserted there and the list becomes [2,5,7,9]. A value already present returns false and
        /// raises no notification.
        /// </summary>
        public bool Add(int item, bool notify)
        {
            int low = 0;
            int count = _list.Count;
            int high = count;
            // This is a lower-bound binary search. It ends with low at the first index whose value
            // is not below item, or at count when every value is smaller. The midpoint is written
            // as low + (high - low) / 2 so the sum cannot overflow int.
            while (low < high)
            {
                int mid = low + ((high - low) / 2);
                if (_list[mid] < item)
                {
                    low = mid + 1;
                }
                else
                {
                    high = mid;
                }
            }
            // A value already present returns false before anything changes. This rejection is
            // what keeps the list free of duplicates.
            if ((low < count) && (_list[low] == item)) return false;
            // When low equals count, every existing value is smaller, so the new value is appended
            // at the end instead of inserted.
            if (low >= count) _list.Add(item);
            else _list.Insert(low, item);

            // Passing notify = false lets a caller such as Compile add many IDs and then raise one
            // change event at the end, instead of one event for each ID.
            if (notify)
            {
                UpdateRequired = true;
                OnCollectionChanged(EventArgs.Empty);
            }
            return true;
        }

        /// <summary>
        /// Replaces the contents with newlist, copying its values in enumeration order without
        /// sorting or removing duplicates. A null newlist leaves the set empty and returns before
        /// UpdateRequired is set or any event is raised.
        /// </summary>
        public void UpdateToNewList(SortedIntList newlist)
        {
            _list.Clear();
            if (newlist == null) return;
            foreach (int i in newlist) _list.Add(i);
            UpdateRequired = true;
            OnCollectionChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Runs the same lower-bound search as Add and reports whether the value found at low
        /// equals item. An empty list gives low = 0 = count and returns false.
        /// </summary>
        public bool Contains(int item)
        {
            int low = 0;
            int count = _list.Count;
            int high = count;
            while (low < high)
            {
                int mid = low + ((high - low) / 2);
                if (_list[mid] < item)
                {
                    low = mid + 1;
                }
                else
                {
                    high = mid;
                }
            }
            if ((low < count) && (_list[low] == item)) return true;

            return false;
        }

        /// <summary>
        /// Finds item with the same lower-bound search and removes it only if present. A missing
        /// value returns false and raises no notification, whatever notify is.
        /// </summary>
        public bool Remove(int item, bool notify)
        {
            int low = 0;
            int count = _list.Count;
            int high = count;
            while (low < high)
            {
                int mid = low + ((high - low) / 2);
                if (_list[mid] < item)
                {
                    low = mid + 1;
                }
                else
                {
                    high = mid;
                }
            }
            if ((low < count) && (_list[low] == item))
            {
                _list.RemoveAt(low);

                if (notify)
                {
                    UpdateRequired = true;
                    OnCollectionChanged(EventArgs.Empty);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Always marks the set changed and raises the event, even when the list was already empty.
        /// </summary>
        public void Clear()
        {
            _list.Clear();
            UpdateRequired = true;
            OnCollectionChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Rebuilds a compiled set from design. Each entity of the chosen kind whose attribute
        /// named _attributeName has string value _attributeValue gets its ID added. Explicit sets
        /// return at once, so their hand-made lists survive.
        /// </summary>
        public void Compile(ProjectData design)
        {
            if (_compileType == SelectionSetCompileType.ExplicitSelection) return;
            // Clearing a list that held IDs is already a change. For that reason changed starts
            // true when there were entries, and the event fires even if no entity matches
            // afterward.
            bool changed = _list.Count > 0;
            _list.Clear();
            switch (_itemType)
            {
                case SelectionSetItemType.Item:
                    // Attributes with no Template are skipped. The break after Add stops at the
                    // first matching attribute, so each item is added at most once, and Add would
                    // also reject a repeated ID.
                    foreach (Item item in design.Items)
                    {
                        foreach (Attr attr in item.Attributes)
                        {
                            if (attr.Template == null) continue;
                            if (attr.Template.Name.Equals(_attributeName))
                            {
                                string s = attr.ToString();
                                if (!string.IsNullOrWhiteSpace(s) && s.Equals(_attributeValue))
                                {
                                    if (!changed)
                                    {
                                        changed = true;
                                    }
                                    Add(item.ID, false);
                                    break;
                                }
                            }
                        }
                    }
                    break;
                case SelectionSetItemType.Function:
                    // Same matching as the Item case, applied to design.Functions, storing
                    // function IDs.
                    foreach (Function func in design.Functions)
                    {
                        foreach (Attr attr in func.Attributes)
                        {
                            if (attr.Template == null) continue;
                            if (attr.Template.Name.Equals(_attributeName))
                            {
                                string s = attr.ToString();
                                if (!string.IsNullOrWhiteSpace(s) && s.Equals(_attributeValue))
                                {
                                    if (!changed)
                                    {
                                        changed = true;
                                    }
                                    Add(func.ID, false);
                                    break;
                                }
                            }
                        }
                    }
                    break;
                case SelectionSetItemType.FailureMode:
                    // Same matching again over design.FailureModes, storing failure-mode IDs. An
                    // _itemType outside these three cases leaves the list empty.
                    foreach (FailureMode fm in design.FailureModes)
                    {
                        foreach (Attr attr in fm.Attributes)
                        {
                            if (attr.Template == null) continue;
                            if (attr.Template.Name.Equals(_attributeName))
                            {
                                string s = attr.ToString();
                                if (!string.IsNullOrWhiteSpace(s) && s.Equals(_attributeValue))
                                {
                                    if (!changed)
                                    {
                                        changed = true;
                                    }
                                    Add(fm.ID, false);
                                    break;
                                }
                            }
                        }
                    }
                    break;
            }

            // The change event is raised before UpdateRequired is set, and only when the list held
            // IDs before or at least one entity matched. An empty set that stays empty raises
            // nothing.
            if (changed)
            {
                OnCollectionChanged(EventArgs.Empty);
                UpdateRequired = true;
            }
        }

        /// <summary>
        /// Expands each stored ID into root-failure IDs of the requested kind and adds them to
        /// rootFailures. The set itself is not modified. IDs that no longer resolve to an entity in
        /// design are skipped silently.
        /// </summary>
        internal void AddSelectionSet(ProjectData design, SortedIntList rootFailures, SubsetRootFailureType rootFailureType)
        {
            switch (ItemType)
            {
                case SelectionSetItemType.Item:
                    foreach (int itemid in _list)
                    {
                        // For an item, the function case takes its own functions plus the
                        // functions linked to its failure modes. The failure-mode case takes its
                        // own failure modes plus those linked to its functions, so both directions
                        // of the link are followed.
                        Item item = design.Items.Find(itemid);
                        if (item != null)
                        {
                            switch (rootFailureType)
                            {
                                case SubsetRootFailureType.Function:
                                    foreach (Function function in item.Functions) rootFailures.Add(function.ID);
                                    foreach (FailureMode fm in item.FailureModes)
                                    {
                                        foreach (int id in fm.Function_IDs) rootFailures.Add(id);
                                    }
                                    // An item's objects are only walked when it has more than one.
                                    // With a single object, only the item's own functions and
                                    // failure modes are used.
                                    if (item.Objects.Count > 1)
                                    {
                                        foreach (ItemObject o in item.Objects)
                                        {
                                            foreach (int funcId in o.FunctionIDs) rootFailures.Add(funcId);
                                            foreach (int fmId in o.FailureModeIDs)
                                            {
                                                FailureMode fm = design.FailureModes.Find(fmId);
                                                if (fm != null)
                                                {
                                                    foreach (int id in fm.Function_IDs) rootFailures.Add(id);
                                                }
                                            }
                                        }
                                    }
                                    break;
                                case SubsetRootFailureType.FailureMode:
                                    foreach (FailureMode fm in item.FailureModes) rootFailures.Add(fm.ID);
                                    foreach (Function func in item.Functions)
                                    {
                                        foreach (int id in func.FailureMode_IDs) rootFailures.Add(id);
                                    }
                                    if (item.Objects.Count > 1)
                                    {
                                        foreach (ItemObject o in item.Objects)
                                        {
                                            foreach (int funcId in o.FunctionIDs)
                                            {
                                                Function func = design.Functions.Find(funcId);
                                                if (func != null)
                                                {
                                                    foreach (int id in func.FailureMode_IDs) rootFailures.Add(id);
                                                }
                                            }
                                            foreach (int fmId in o.FailureModeIDs) rootFailures.Add(fmId);
                                        }
                                    }
                                    break;
                            }
                        }
                        else
                        {
                            // An ID that is not a top-level item is tried as an item object, so an
                            // item-type set can hold object IDs. The object's function and
                            // failure-mode IDs are then expanded the same way as an item's.
                            ItemObject o = design.FindItemOrObjectByID(itemid) as ItemObject;
                            if (o != null)
                            {
                                switch (rootFailureType)
                                {
                                    case SubsetRootFailureType.Function:
                                        foreach (int funcId in o.FunctionIDs) rootFailures.Add(funcId);
                                        foreach (int fmId in o.FailureModeIDs)
                                        {
                                            FailureMode fm = design.FailureModes.Find(fmId);
                                            if (fm != null)
                                            {
                                                foreach (int id in fm.Function_IDs) rootFailures.Add(id);
                                            }
                                        }
                                        break;
                                    case SubsetRootFailureType.FailureMode:
                                        foreach (int funcId in o.FunctionIDs)
                                        {
                                            Function func = design.Functions.Find(funcId);
                                            if (func != null)
                                            {
                                                foreach (int id in func.FailureMode_IDs) rootFailures.Add(id);
                                            }
                                        }
                                        foreach (int fmId in o.FailureModeIDs) rootFailures.Add(fmId);
                                        break;
                                }
                            }
                        }
                    }
                    break;
                case SelectionSetItemType.Function:
                    // Function IDs are added as they are for the function case. For the
                    // failure-mode case, each function is looked up and its FailureMode_IDs are
                    // added instead.
                    foreach (int functionId in _list)
                    {
                        switch (rootFailureType)
                        {
                            case SubsetRootFailureType.Function:
                                rootFailures.Add(functionId);
                                break;
                            case SubsetRootFailureType.FailureMode:
                                Function function = design.Functions.Find(functionId);
                                if (function != null)
                                {
                                    foreach (int id in function.FailureMode_IDs) rootFailures.Add(id);
                                }
                                break;
                        }
                    }

                    break;
                case SelectionSetItemType.FailureMode:
                    // The mirror of the function case: failure-mode IDs are added directly, or are
                    // resolved to their Function_IDs when function roots are requested.
                    foreach (int fmId in _list)
                    {
                        switch (rootFailureType)
                        {
                            case SubsetRootFailureType.Function:
                                FailureMode fm = design.FailureModes.Find(fmId);
                                if (fm != null)
                                {
                                    foreach (int id in fm.Function_IDs) rootFailures.Add(id);
                                }
                                break;
                            case SubsetRootFailureType.FailureMode:
                                rootFailures.Add(fmId);
                                break;
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// Walks the same expansion as AddSelectionSet but removes each resulting ID from
        /// rootFailures. Subtracting a set therefore takes out exactly the IDs that adding it would
        /// put in, and any of those IDs that are absent are simply not found.
        /// </summary>
        internal void SubtractSelectionSet(ProjectData design, SortedIntList rootFailures, SubsetRootFailureType rootFailureType)
        {
            // Each branch below must stay in step with the matching branch of AddSelectionSet. If
            // the two expansions drift apart, add and subtract stop being inverses.
            switch (ItemType)
            {
                case SelectionSetItemType.Item:
                    foreach (int itemid in _list)
                    {
                        Item item = design.Items.Find(itemid);
                        if (item != null)
                        {
                            switch (rootFailureType)
                            {
                                case SubsetRootFailureType.Function:
                                    foreach (Function function in item.Functions) rootFailures.Remove(function.ID);
                                    foreach (FailureMode fm in item.FailureModes)
                                    {
                                        foreach (int id in fm.Function_IDs) rootFailures.Remove(id);
                                    }
                                    if (item.Objects.Count > 1)
                                    {
                                        foreach (ItemObject o in item.Objects)
                                        {
                                            foreach (int funcId in o.FunctionIDs) rootFailures.Remove(funcId);
                                            foreach (int fmId in o.FailureModeIDs)
                                            {
                                                FailureMode fm = design.FailureModes.Find(fmId);
                                                if (fm != null)
                                                {
                                                    foreach (int id in fm.Function_IDs) rootFailures.Remove(id);
                                                }
                                            }
                                        }
                                    }
                                    break;
                                case SubsetRootFailureType.FailureMode:
                                    foreach (FailureMode fm in item.FailureModes) rootFailures.Remove(fm.ID);
                                    foreach (Function func in item.Functions)
                                    {
                                        foreach (int id in func.FailureMode_IDs) rootFailures.Remove(id);
                                    }
                                    if (item.Objects.Count > 1)
                                    {
                                        foreach (ItemObject o in item.Objects)
                                        {
                                            foreach (int funcId in o.FunctionIDs)
                                            {
                                                Function func = design.Functions.Find(funcId);
                                                if (func != null)
                                                {
                                                    foreach (int id in func.FailureMode_IDs) rootFailures.Remove(id);
                                                }
                                            }
                                            foreach (int fmId in o.FailureModeIDs) rootFailures.Remove(fmId);
                                        }
                                    }
                                    break;
                            }
                        }
                        else
                        {
                            ItemObject o = design.FindItemOrObjectByID(itemid) as ItemObject;
                            if (o != null)
                            {
                                switch (rootFailureType)
                                {
                                    case SubsetRootFailureType.Function:
                                        foreach (int funcId in o.FunctionIDs) rootFailures.Remove(funcId);
                                        foreach (int fmId in o.FailureModeIDs)
                                        {
                                            FailureMode fm = design.FailureModes.Find(fmId);
                                            if (fm != null)
                                            {
                                                foreach (int id in fm.Function_IDs) rootFailures.Remove(id);
                                            }
                                        }
                                        break;
                                    case SubsetRootFailureType.FailureMode:
                                        foreach (int funcId in o.FunctionIDs)
                                        {
                                            Function func = design.Functions.Find(funcId);
                                            if (func != null)
                                            {
                                                foreach (int id in func.FailureMode_IDs) rootFailures.Remove(id);
                                            }
                                        }
                                        foreach (int fmId in o.FailureModeIDs) rootFailures.Remove(fmId);
                                        break;
                                }
                            }
                        }
                    }
                    break;
                case SelectionSetItemType.Function:
                    foreach (int functionId in _list)
                    {
                        switch (rootFailureType)
                        {
                            case SubsetRootFailureType.Function:
                                rootFailures.Remove(functionId);
                                break;
                            case SubsetRootFailureType.FailureMode:
                                Function function = design.Functions.Find(functionId);
                                if (function != null)
                                {
                                    foreach (int id in function.FailureMode_IDs) rootFailures.Remove(id);
                                }
                                break;
                        }
                    }

                    break;
                case SelectionSetItemType.FailureMode:
                    foreach (int fmId in _list)
                    {
                        switch (rootFailureType)
                        {
                            case SubsetRootFailureType.Function:
                                FailureMode fm = design.FailureModes.Find(fmId);
                                if (fm != null)
                                {
                                    foreach (int id in fm.Function_IDs) rootFailures.Remove(id);
                                }
                                break;
                            case SubsetRootFailureType.FailureMode:
                                rootFailures.Remove(fmId);
                                break;
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// Keeps only the IDs in rootFailures that this set would also produce. For example, if
        /// rootFailures holds {1,4,7} and the set expands to {4,5,7}, rootFailures ends up as
        /// {4,7}.
        /// </summary>
        internal void IntersectSelectionSet(ProjectData design, SortedIntList rootFailures, SubsetRootFailureType rootFailureType)
        {
            SortedIntList otherFailures = new();
            // The expansion goes into a fresh list so that AddSelectionSet's additions do not mix
            // with the caller's IDs before the comparison.
            AddSelectionSet(design, otherFailures, rootFailureType);
            SortedIntList newList = new();
            foreach (int id in otherFailures)
            {
                if (rootFailures.Contains(id)) newList.Add(id);
            }
            // rootFailures is emptied and refilled in place, so callers that hold a reference to
            // it see the intersected result.
            rootFailures.Clear();
            rootFailures.AddSortedList(newList);
        }
        #endregion Local Methods

        #region Interface IXmlReader

        /// <summary>
        /// Reads the ID and Name attributes of the SelectionSet element through the base
        /// properties. The child elements are handled later, one at a time, by Import.
        /// </summary>
        public override void InitializeReader(MlReader reader)
        {
            ID = reader.ReadAttributeIntValue("ID");
            Name = reader.ReadAttributeTextValue("Name");
        }

        /// <summary>
        /// Handles one child element and returns true when NodeName is one this class recognises.
        /// For any other name it returns false and leaves the element to the caller. Missing
        /// elements keep the values set by the constructor.
        /// </summary>
        public override bool Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("Description")) _description = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals("ItemType"))
            {
                string s = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
                // An ItemType text that cannot be parsed leaves _itemType unchanged instead of
                // failing the read.
                if (SelectionSetItemTypeClass.TryParseString(s, out SelectionSetItemType t))
                {
                    _itemType = t;
                }
            }
            else if (NodeName.Equals("CompileType"))
            {
                string s = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
                if (SelectionSetCompileTypeClass.TryParseString(s, out SelectionSetCompileType t))
                {
                    _compileType = t;
                }
            }
            else if (NodeName.Equals("AttributeName")) _attributeName = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals("AttributeValue")) _attributeValue = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals("IDs"))
            {
                // The IDs are a comma-separated list, and RemoveEmptyEntries drops empty pieces,
                // so "3,,8" yields 3 and 8. int.TryParse accepts leading and trailing spaces, so
                // "3, 8" also reads, while pieces that are not numbers are skipped.
                string[] strings = (reader.ReadTextNodeValue(NodeName) ?? string.Empty).Split(new[] { ',' },
                    StringSplitOptions.RemoveEmptyEntries);
                foreach (string s in strings)
                {
                    // Parsed IDs are appended in file order to whatever the list already holds.
                    // The list is not cleared first, and values do not go through Add.
                    if (int.TryParse(s, out int i)) _list.Add(i);
                }
            }
            else return false;
            return true;
        }

        /// <summary>
        /// Writes the set as one SelectionSet element with ID and Name as attributes. Description,
        /// AttributeName and AttributeValue are omitted when blank, which reads back as the same
        /// empty defaults.
        /// </summary>
        public override void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("SelectionSet");
            writer.WriteAttributeString("ID", _id.ToString());
            writer.WriteAttributeString("Name", _name);
            if (!string.IsNullOrWhiteSpace(_description)) writer.WriteElementString("Description", _description);
            writer.WriteElementString("ItemType", _itemType.ToXmlString());
            writer.WriteElementString("CompileType", _compileType.ToXmlString());
            if (!string.IsNullOrWhiteSpace(_attributeName)) writer.WriteElementString("AttributeName", _attributeName);
            if (!string.IsNullOrWhiteSpace(_attributeValue)) writer.WriteElementString("AttributeValue", _attributeValue);
            // Only explicit sets store their IDs in XML. A compiled set is written without its
            // list, so after loading it stays empty until Compile runs again.
            if (_compileType == SelectionSetCompileType.ExplicitSelection)
            {
                // Six characters per ID is only the starting capacity, and StringBuilder grows
                // past it. The IDs [3,12,40] are written as "3,12,40".
                StringBuilder sb = new(6 * _list.Count);
                foreach (int id in _list)
                {
                    if (sb.Length > 0) sb.Append(',');
                    sb.Append(id);
                }
                writer.WriteElementString("IDs", sb.ToString());
            }
            writer.WriteEndElement();
        }
        #endregion Interface IXmlReader
        #region Interface IDSISerializer

        /// <summary>
        /// Reads the binary layout in exactly the order Write produces it. The leading Int16
        /// version number is read and discarded, and the enum values are cast back from single
        /// bytes.
        /// </summary>
        public override void Read(ProjectReader reader)
        {
            reader.ReadInt16();
            _id = reader.ReadInt32();
            _name = reader.ReadString();
            _description = reader.ReadString();
            _itemType = (SelectionSetItemType)reader.ReadByte();
            _compileType = (SelectionSetCompileType)reader.ReadByte();
            _attributeName = reader.ReadString();
            _attributeValue = reader.ReadString();
            int count = reader.ReadInt32();
            // The stored IDs are appended after any existing entries in the order they were
            // written. Unlike the XML path, the binary form keeps the list for every compile type.
            for (int i = 0; i < count; i++) _list.Add(reader.ReadInt32());
        }

        /// <summary>
        /// Writes the version, ID, strings, the two enum bytes, the count and then every ID. The
        /// returned size is 12 fixed bytes plus the string lengths reported by WriteString plus 4
        /// bytes per ID.
        /// </summary>
        public override int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            writer.Write(_id);
            int len = writer.WriteString(_name);
            len += writer.WriteString(_description);
            writer.Write((byte)_itemType);
            writer.Write((byte)_compileType);
            len += writer.WriteString(_attributeName);
            len += writer.WriteString(_attributeValue);
            int count = _list.Count;
            writer.Write(count);
            for (int i = 0; i < count; i++) writer.Write(_list[i]);
            // The 12 is 2 bytes for the Int16 version, 4 for the ID, 1 each for the two enum bytes
            // and 4 for the count. Two IDs with 20 bytes of strings give 12 + 20 + 8 = 40.
            return 12 + len + 4 * count;
        }
        #endregion Interface IDSISerializer
        #region Interface IEnumerator

        /// <summary>
        /// Yields the IDs straight from the backing list, ascending when they were added through
        /// Add. Following List semantics, changing the set while enumerating makes the enumerator
        /// throw InvalidOperationException.
        /// </summary>
        public IEnumerator<int> GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        #endregion Interface IEnumerable

        /// <summary>
        /// Returns only the Name, so two sets with the same name produce identical text.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
