/*
 * Holds one group of fault groups that share the same repair-item set, identified by HashCode. It
 * also keeps the maintenance settings that apply to the whole group: maintenance type, screen
 * layout, button text, retest and fault-group behavior, messages and description sources. The full
 * constructor fills the repair items, hash, messages and description sources from a first fault
 * group and points that fault group back at this object, and AddIfRequired attaches further fault
 * groups. Setters of the stored settings, and changes in DescriptionSources or Messages, set
 * UpdateRequired, which raises UpdateStateChanged for an owner; ResetUpdateRequired clears it
 * without raising anything. Import and WriteXml use the same element names, and ValidateGroup
 * binds description sources to definitions and drops message IDs the project no longer has.
 */
using EVRALIX.Collections;
using EVRALIX.Project.Design;
using EVRALIX.Project.Info;
using EVRALIX.Project.Text;
using EVRALIX.Project.Tests;
using EVRALIX.Project.Types;
using EVRALIX.Workbench;
using EVRALIX.Workbench.Defaults;
using EVRALIX.Workbench.PopupMessages;
using EVRALIX.Xml;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;

namespace EVRALIX.Project.Maintenance
{
    /* Maintenance Action
     * Description
     * RepairItemHashList
     */
    public class FaultGroupRepairItemHashList : IXmlReader, IDescriptionSourceObject, IDisposable, INameChanged, EVRALIX.Workbench.PopupMessages.IMessagingObject, EVRALIX.Project.Info.IInfoObject
    {
        public event EventHandler DefaultNameStatusChanged;
        protected void OnDefaultNameStatusChanged()
        {
            if (DefaultNameStatusChanged != null)
            {
                DefaultNameStatusChanged(this, EventArgs.Empty);
            }
        }

        public event EventHandler NameChanged;
        protected void OnNameChanged()
        {
            if (NameChanged != null)
            {
                NameChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raised by every assignment to UpdateRequired, including assignments of false or of the
        /// value already held.
        /// </summary>
        public event EventHandler UpdateStateChanged;
        private bool updateRequired = false;
        private void OnUpdateStateChanged(EventArgs e)
        {
            if (UpdateStateChanged != null)
            {
                UpdateStateChanged(this, e);
            }
        }

        /// <summary>
        /// Repair-item hash shared by the fault groups in this group; the owning collection keeps
        /// its list sorted and searched by this value. Only the full constructor and Import set it.
        /// </summary>
        public int HashCode { get; private set; }
        /// <summary>
        /// The owning collection assigns it from its NextStepID when it creates a group; Import
        /// restores it from the ID element.
        /// </summary>
        public int ID { get; set; }
        private string _name = string.Empty;
        /// <summary>
        /// While the default-name flag is on and Design is set, the name is rebuilt from the repair
        /// items on every read through GetDefaultName, for example "Replace A1, B2"; otherwise the
        /// stored _name is returned.
        /// </summary>
        public string Name
        {
            get
            {
                if (_defaultName && Design != null)
                {
                    return GetDefaultName(Design);
                }
                else
                {
                    return _name;
                }
            }
            // The comparison is against the stored _name, not the computed default, so assigning
            // an empty string while _name is empty returns early and keeps the default name. Any
            // other new value switches the default name off and sets UpdateRequired.
            set
            {
                if (_name == value)
                {
                    return;
                }
                _name = value;
                _defaultName = false;
                UpdateRequired = true;
            }
        }

        private string description = string.Empty;
        public string Description
        {
            get
            {
                return description;
            }
            // Unlike the other setters, a change here does not set UpdateRequired.
            set
            {
                if (description != value)
                {
                    description = value;
                }
            }
        }

        private bool _defaultName = true;
        public bool DefaultName
        {
            get
            {
                return _defaultName;
            }
            // Turning the default name on discards the stored explicit name, so turning it off
            // again leaves Name empty until a name is assigned.
            set
            {
                if (_defaultName == value)
                {
                    return;
                }
                _defaultName = value;
                if (_defaultName)
                {
                    _name = string.Empty;
                }
                UpdateRequired = true;
            }
        }

        /// <summary>
        /// Starts as the retest button text from WinFormStrings; WriteXml always writes it, and
        /// Import replaces it, storing an empty string when the node value is null.
        /// </summary>
        private string _buttonText = WinFormStrings.RetestButtonText;
        public string ButtonText
        {
            get
            {
                return _buttonText;
            }
            set
            {
                if (_buttonText == value)
                {
                    return;
                }
                _buttonText = value;
                UpdateRequired = true;
            }
        }

        public DescriptionSourceCollection DescriptionSources { get; private set; } = new DescriptionSourceCollection();
        /// <summary>
        /// Picks the only source when there is exactly one, else the first flagged IsDefault. When
        /// neither applies, including an empty collection, each read builds a new DescriptionSource
        /// parented to this object that is not added to DescriptionSources, so two reads return
        /// different objects.
        /// </summary>
        public DescriptionSource DescriptionSource
        {
            get
            {
                if (DescriptionSources.Count == 1)
                {
                    return DescriptionSources[0];
                }
                foreach (DescriptionSource ds in DescriptionSources)
                {
                    if (ds.IsDefault)
                    {
                        return ds;
                    }
                }
                return new DescriptionSource(null, this);
            }
        }
        /// <summary>
        /// Decides the verb at the front of default names and descriptions, and the single list
        /// into which all repair items are put when those texts are built.
        /// </summary>
        MainType maintenanceType = MainType.Replace;
        public MainType MaintenanceType
        {
            get
            {
                return maintenanceType;
            }
            set
            {
                if (maintenanceType != value)
                {
                    maintenanceType = value;
                    UpdateRequired = true;
                }
            }
        }

        private int _screenLayoutID = -1;
        public int ScreenLayoutID
        {
            get
            {
                return _screenLayoutID;
            }
            set
            {
                if (_screenLayoutID == value)
                {
                    return;
                }
                _screenLayoutID = value;
                UpdateRequired = true;
            }
        }

        /// <summary>
        /// Repair item IDs behind HashCode; the setter is private, and the list is filled by the
        /// full constructor and by Import.
        /// </summary>
        public SortedIntList RepairItems { get; private set; } = new SortedIntList();

        /// <summary>
        /// Message IDs; changes to this list set UpdateRequired through the handler attached in the
        /// constructors, and ValidateGroup removes IDs that allMessages cannot find.
        /// </summary>
        public SortedIntList Messages { get; set; } = new SortedIntList();
        public AttributeCollection Attributes { get; set; } = new AttributeCollection();
        /// <summary>
        /// WriteXml writes neither FaultGroups nor Attributes, and the owning collection's
        /// ClearEmptyGroupsAndValidate drops a group whose FaultGroups list is empty.
        /// </summary>
        public FaultGroupCollection FaultGroups { get; set; } = new FaultGroupCollection();

        /// <summary>
        /// This default and the FaultGroupBehavior default below are the values WriteXml leaves
        /// out, so a missing element keeps the initializer's value on import.
        /// </summary>
        private RetestBehavior _retestBehavior = RetestBehavior.ResetAllTests;
        public RetestBehavior RetestBehavior
        {
            get
            {
                return _retestBehavior;
            }
            set
            {
                if (_retestBehavior == value)
                {
                    return;
                }
                _retestBehavior = value;
                UpdateRequired = true;
            }
        }

        private FaultGroupBehavior _faultGroupBehavior = FaultGroupBehavior.RetestOnly;
        public FaultGroupBehavior FaultGroupBehavior
        {
            get
            {
                return _faultGroupBehavior;
            }
            set
            {
                if (_faultGroupBehavior == value)
                {
                    return;
                }
                _faultGroupBehavior = value;
                UpdateRequired = true;
            }
        }

        /// <summary>
        /// The setter raises UpdateStateChanged on every assignment, even when the value does not
        /// change; the owning collection turns this into its own UpdateRequired.
        /// </summary>
        public bool UpdateRequired
        {
            get
            {
                return updateRequired;
            }
            set
            {
                updateRequired = value;
                OnUpdateStateChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Clears the flag without raising UpdateStateChanged, then resets the description sources,
        /// so marking the group clean does not reach owners as a change.
        /// </summary>
        public void ResetUpdateRequired()
        {
            updateRequired = false;
            DescriptionSources.ResetUpdateRequired();
        }

        /// <summary>
        /// LoadDefaultDescription uses this to choose between the defaults' fault-group description
        /// and one built from the repair items.
        /// </summary>
        public FaultGroup FirstFaultGroup
        {
            get
            {
                return FaultGroups.FirstFaultGroup;
            }
        }

        /// <summary>
        /// True only with two or more fault groups.
        /// </summary>
        public bool IsMultipleGroups
        {
            get
            {
                return FaultGroups.Count > 1;
            }
        }

        /// <summary>
        /// Project whose Items turn repair item IDs into names; while it is null the Name getter
        /// returns the stored name, and ValidateGroup replaces it.
        /// </summary>
        public ProjectData Design { get; set; }

        /// <summary>
        /// Leaves every setting at its field default and only hooks the change handlers for
        /// DescriptionSources and Messages.
        /// </summary>
        public FaultGroupRepairItemHashList()
        {
            DescriptionSources.UpdateStateChanged += Member_UpdateStateChanged;
            Messages.CollectionChanged += Member_UpdateStateChanged;
        }

        /// <summary>
        /// Takes repair items, hash, messages and description sources from faultGroup and sets the
        /// fault group's RepairItemGroup to this object. With a null faultGroup the group stays
        /// empty, HashCode stays 0 and the stored name becomes the empty-group placeholder.
        /// </summary>
        public FaultGroupRepairItemHashList(int id, FaultGroup faultGroup, ProjectData design)
        {
            ID = id;
            Design = design;
            if (faultGroup != null)
            {
                faultGroup.RepairItemGroup = this;
                RepairItems.Add(faultGroup.RepairItems);
                HashCode = faultGroup.RepairItemsHashCode;
                FaultGroups.Add(faultGroup);
                Messages.Add(faultGroup.Messages);
                foreach (DescriptionSource ds in faultGroup.DescriptionSources)
                {
                    DescriptionSources.Add(ds.CloneForParent(this));
                }
            }
            // The handlers are hooked only after all filling, so the Messages and
            // DescriptionSources additions above never pass through Member_UpdateStateChanged, and
            // a new group starts with UpdateRequired false.
            SetNameFromSteps(design);
            DescriptionSources.UpdateStateChanged += Member_UpdateStateChanged;
            Messages.CollectionChanged += Member_UpdateStateChanged;
        }

        /// <summary>
        /// Turns any change in DescriptionSources or Messages into UpdateRequired on this group.
        /// </summary>
        private void Member_UpdateStateChanged(object sender, EventArgs e)
        {
            UpdateRequired = true;
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Detaches every subscriber of the three events and removes the Messages handler; with
        /// disposing false it does nothing.
        /// </summary>
        public void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (UpdateStateChanged != null)
                {
                    foreach (EventHandler d in UpdateStateChanged.GetInvocationList().Cast<EventHandler>())
                    {
                        UpdateStateChanged -= d;
                    }
                }
                if (DefaultNameStatusChanged != null)
                {
                    foreach (EventHandler d in DefaultNameStatusChanged.GetInvocationList().Cast<EventHandler>())
                    {
                        DefaultNameStatusChanged -= d;
                    }
                }
                if (NameChanged != null)
                {
                    foreach (EventHandler d in NameChanged.GetInvocationList().Cast<EventHandler>())
                    {
                        NameChanged -= d;
                    }
                }
                if (Messages != null) { Messages.CollectionChanged -= Member_UpdateStateChanged; }
            }
        }

        /// <summary>
        /// Only links and stores the fault group; its repair items and messages are not merged into
        /// this group. A null or already present fault group is ignored because Contains reports
        /// true for both.
        /// </summary>
        public void AddIfRequired(FaultGroup faultGroup)
        {
            if (!Contains(faultGroup))
            {
                faultGroup.RepairItemGroup = this;
                FaultGroups.Add(faultGroup);
            }
        }

        /// <summary>
        /// Null counts as contained, which makes AddIfRequired skip it.
        /// </summary>
        public bool Contains(FaultGroup faultGroup)
        {
            if (faultGroup == null)
            {
                return true;
            }
            return FaultGroups.Contains(faultGroup);
        }

        /// <summary>
        /// Returns a fixed placeholder without a design. Each repair item ID is looked up in
        /// design.Items; IDs not found are skipped, and a found item contributes its Context (null
        /// taken as empty) followed by its Name. The names are sorted with
        /// StringUtil.PartialCompare, joined with ", ", and the maintenance type plus a space is
        /// put in front: type Replace with sorted names A1 and B2 gives "Replace A1, B2". With no
        /// resolvable item the result is "Replace ".
        /// </summary>
        public string GetDefaultName(ProjectData design)
        {
            if (design == null)
            {
                return "<Unknown Fault Group>";
            }
            StringBuilder faultGroupName = new StringBuilder();
            List<string> names = new List<string>();

            foreach (int repairItem in RepairItems)
            {
                EVRALIX.Project.Design.Item item;
                item = design.Items.Find(repairItem);

                if (item != null)
                {
                    string name = (!string.IsNullOrEmpty(item.Context) ? item.Context : string.Empty) + item.Name;
                    names.Add(name);
                }
            }
            bool isFirst = true;
            names.Sort(EVRALIX.Utility.StringUtil.PartialCompare);
            foreach (string name in names)
            {
                if (!isFirst)
                {
                    faultGroupName.Append(", ");
                }
                faultGroupName.Append(name);
                isFirst = false;
            }
            faultGroupName.Insert(0, MaintenanceType.ToString() + " ");
            return faultGroupName.ToString();
        }

        /// <summary>
        /// Stores the colon-style text from FaultGroupNameFromRepairItems in _name but turns the
        /// default flag on, so that text is what Name returns only while Design is null; otherwise
        /// GetDefaultName is used. With a null design _name keeps its value. UpdateRequired is not
        /// set.
        /// </summary>
        public void SetNameFromSteps(ProjectData design)
        {
            if (design != null)
            {
                _name = FaultGroupNameFromRepairItems(design);
            }
            _defaultName = true;
        }

        /// <summary>
        /// descriptionControl must not be null. Diagnostic may be null: defaults and design are
        /// then null, and the control gets text built from repair items with every item shown as
        /// the unknown-item placeholder.
        /// </summary>
        public void LoadDefaultDescription(WorkbenchDiagnostic diagnostic, EVRALIX.Views.DescriptionControl descriptionControl, DescriptionSource descriptionSource)
        {
            DiagnosticDefaults defaults = diagnostic?.GetDefaults();
            ProjectData design = diagnostic?.Design;
            if (defaults != null)
            {
                string description;
                FaultGroup faultGroup = FirstFaultGroup;
                // With defaults present the text is passed with isRTF true, whether it came from
                // the defaults for the first fault group or from the repair items; the branch
                // without defaults passes false.
                if (faultGroup != null)
                {
                    description = defaults.FaultGroupDefaults.GetDefaultFaultGroupDescription(design, faultGroup);
                }
                else
                {
                    description = FaultGroupDescriptionFromRepairItems(design);
                }
                descriptionControl.SetSource(diagnostic, descriptionSource, description, isRTF: true);
            }
            else
            {
                descriptionControl.SetSource(diagnostic, descriptionSource, FaultGroupDescriptionFromRepairItems(design), false);
            }
        }

        /// <summary>
        /// MaintenanceType is read once before the loop, so every item lands in the same one of the
        /// four lists and only that list is printed, e.g. type Repair with item X and an ID not in
        /// the design gives "Repair " then X and "&lt;Unknown Item&gt;" in PartialCompare order. A
        /// type outside the four cases yields an empty string. design may be null, which turns
        /// every item into the placeholder.
        /// </summary>
        private string FaultGroupDescriptionFromRepairItems(ProjectData design)
        {
            if (RepairItems.Count == 0)
            {
                return "<Empty Fault Group>";
            }
            EVRALIX.Project.Design.Item item;
            StringBuilder faultGroupDescription = new StringBuilder();
            MainType type = MaintenanceType;
            List<string> adjustList = new List<string>();
            List<string> repairList = new List<string>();
            List<string> replaceList = new List<string>();
            List<string> inspectList = new List<string>();
            foreach (int repairItem in RepairItems)
            {
                item = design?.Items.Find(repairItem);
                if (item != null)
                {
                    switch (type)
                    {
                        case MainType.Adjust:
                            adjustList.Add(item.Name);
                            break;
                        case MainType.Repair:
                            repairList.Add(item.Name);
                            break;
                        case MainType.Replace:
                            replaceList.Add(item.Name);
                            break;
                        case MainType.Inspect:
                            inspectList.Add(item.Name);
                            break;
                    }
                }
                else
                {
                    switch (type)
                    {
                        case MainType.Adjust:
                            adjustList.Add("<Unknown Item>");
                            break;
                        case MainType.Repair:
                            repairList.Add("<Unknown Item>");
                            break;
                        case MainType.Replace:
                            replaceList.Add("<Unknown Item>");
                            break;
                        case MainType.Inspect:
                            inspectList.Add("<Unknown Item>");
                            break;
                    }
                }
            }
            AppendFGRepairType(faultGroupDescription, MainType.Adjust, adjustList);
            AppendFGRepairType(faultGroupDescription, MainType.Repair, repairList);
            AppendFGRepairType(faultGroupDescription, MainType.Replace, replaceList);
            AppendFGRepairType(faultGroupDescription, MainType.Inspect, inspectList);
            return faultGroupDescription.ToString();
        }

        /// <summary>
        /// Does nothing for an empty list, so only the filled type appears. Sorts the caller's list
        /// in place before joining with ", ".
        /// </summary>
        private static void AppendFGRepairType(StringBuilder text, MainType mainType, List<string> repairs)
        {
            if (repairs.Count == 0) { return; }
            // "Repairs " is a verb.
            text.Append(mainType.ToString() + " ");
            repairs.Sort(EVRALIX.Utility.StringUtil.PartialCompare);
            int count = repairs.Count;
            for (int i = 0; i < count; i++)
            {
                if (i > 0)
                {
                    text.Append(", ");
                }
                text.Append(repairs[i]);
            }
        }

        /// <summary>
        /// Same grouping as FaultGroupDescriptionFromRepairItems but with a colon after the type
        /// ("Replace: A1, B2") and no Inspect case, so type Inspect yields an empty string. design
        /// is dereferenced directly and must not be null; SetNameFromSteps checks this before
        /// calling.
        /// </summary>
        public string FaultGroupNameFromRepairItems(ProjectData design)
        {
            if (RepairItems.Count == 0)
            {
                return "<Empty Fault Group>";
            }
            EVRALIX.Project.Design.Item item;
            StringBuilder faultGroupName = new StringBuilder();
            MainType type = MaintenanceType;
            List<string> adjustList = new List<string>();
            List<string> repairList = new List<string>();
            List<string> replaceList = new List<string>();
            foreach (int repairItem in RepairItems)
            {
                item = design.Items.Find(repairItem);
                if (item != null)
                {
                    switch (type)
                    {
                        case MainType.Adjust:
                            adjustList.Add(item.Name);
                            break;
                        case MainType.Repair:
                            repairList.Add(item.Name);
                            break;
                        case MainType.Replace:
                            replaceList.Add(item.Name);
                            break;
                    }
                }
                else
                {
                    switch (type)
                    {
                        case MainType.Adjust:
                            adjustList.Add("<Unknown Item>");
                            break;
                        case MainType.Repair:
                            repairList.Add("<Unknown Item>");
                            break;
                        case MainType.Replace:
                            replaceList.Add("<Unknown Item>");
                            break;
                    }
                }
            }
            AppendNameRepairType(faultGroupName, MainType.Adjust, adjustList);
            AppendNameRepairType(faultGroupName, MainType.Repair, repairList);
            AppendNameRepairType(faultGroupName, MainType.Replace, replaceList);
            return faultGroupName.ToString();
        }

        private static void AppendNameRepairType(StringBuilder text, MainType mainType, List<string> repairs)
        {
            if (repairs.Count == 0) { return; }
            text.Append(mainType.ToString() + ": ");
            repairs.Sort(EVRALIX.Utility.StringUtil.PartialCompare);
            bool isFirst = true;
            foreach (string name in repairs)
            {
                if (!isFirst)
                {
                    text.Append(", ");
                }
                text.Append(name);
                isFirst = false;
            }
        }

        /// <summary>
        /// Called with each child element's name; returns true when the name is handled and false
        /// otherwise. Values go straight into the backing fields rather than through the property
        /// setters, so these assignments neither set UpdateRequired nor raise UpdateStateChanged.
        /// </summary>
        public bool Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("ID"))
            {
                ID = reader.ReadIntNodeValue(NodeName);
            }
            else if (NodeName.Equals("Name"))
            {
                string name = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
                // "Default" is the marker WriteXml writes for the default-name mode, so an
                // explicit name spelled exactly Default comes back in default mode.
                if (name.Equals("Default"))
                {
                    _defaultName = true;
                    _name = string.Empty;
                }
                else
                {
                    _defaultName = false;
                    _name = name;
                }
            }
            else if (NodeName.Equals("DescriptionSource"))
            {
                // A lone DescriptionSource element is appended to the collection, while a
                // DescriptionSources element below clears the collection and reads all of its
                // entries.
                DescriptionSource descriptionSource = reader.ReadClassData<DescriptionSource>(NodeName);
                if (descriptionSource != null)
                {
                    descriptionSource.Parent = this;
                    DescriptionSources.Add(descriptionSource);
                }
            }
            else if (NodeName.Equals("DescriptionSources"))
            {
                DescriptionSources.Clear();
                reader.Parent = this;
                reader.ReadObjectData(DescriptionSources, NodeName);
            }
            else if (NodeName.Equals("MainType"))
            {
                // An unparsable value keeps the current type, which is Replace for a new object.
                if (MainTypeClass.TryParseXmlString(reader.ReadTextNodeValue(NodeName) ?? string.Empty, out MainType mainType))
                {
                    maintenanceType = mainType;
                }
            }
            else if (NodeName.Equals("Repair_ID"))
            {
                RepairItems.AddNonSorted(reader.ReadIntNodeValue(NodeName));
            }
            else if (NodeName.Equals("LayoutID"))
            {
                _screenLayoutID = reader.ReadIntNodeValue(NodeName);
            }
            else if (NodeName.Equals("ButtonText"))
            {
                _buttonText = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("Messages"))
            {
                // Message IDs sit inside a Messages element and are read one by one by
                // ImportMessages; the string is the error text handed to ReadData.
                reader.ReadData(ImportMessages, NodeName, "Error reading message IDs");
            }
            else if (NodeName.Equals("RepairItemHashCode"))
            {
                HashCode = reader.ReadIntNodeValue(NodeName);
            }
            else if (NodeName.Equals("FaultGroupBehavior"))
            {
                if (FaultGroupBehaviorClass.TryParseXmlString(reader.ReadTextNodeValue(NodeName) ?? string.Empty, out FaultGroupBehavior behavior))
                {
                    _faultGroupBehavior = behavior;
                }
            }
            else if (NodeName.Equals("RetestBehavior"))
            {
                string retestString = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
                // Accepts either the stored string form or the display form of the behavior; if
                // neither parses, the current value stays.
                if (RetestBehaviorClass.TryParseStringValue(retestString, out RetestBehavior retest))
                {
                    _retestBehavior = retest;
                }
                else if (RetestBehaviorClass.TryParseDisplayValue(retestString, out retest))
                {
                    _retestBehavior = retest;
                }
            }
            else
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Handles only MessageID children, each adding one ID to Messages; any other name returns
        /// false.
        /// </summary>
        public bool ImportMessages(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("MessageID"))
            {
                Messages.Add(reader.ReadIntNodeValue(NodeName));
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Writes one RepairItemGroup element, the name the owning collection's Import looks for.
        /// The name is written as "Default" in default mode, as the stored text otherwise, and left
        /// out when that text is empty.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("RepairItemGroup");
            writer.WriteElementString("ID", ID.ToString());
            if (_defaultName)
            {
                writer.WriteElementString("Name", "Default");
            }
            else if (!string.IsNullOrEmpty(_name))
            {
                writer.WriteElementString("Name", _name);
            }
            // Exactly one source is written as is; with several, only those flagged IsDefault are
            // written, and an empty collection writes none.
            if (DescriptionSources.Count == 1)
            {
                DescriptionSources[0].WriteXml(writer);
            }
            else
            {
                foreach (DescriptionSource ds in DescriptionSources)
                {
                    if (ds.IsDefault)
                    {
                        ds.WriteXml(writer);
                    }
                }
            }
            writer.WriteElementString("MainType", MaintenanceType.ToXmlString());
            RepairItems.WriteXml(writer, "Repair_ID");
            writer.WriteElementString("LayoutID", _screenLayoutID.ToString());
            writer.WriteElementString("ButtonText", _buttonText);
            WriteMessageToXml(writer);
            writer.WriteElementString("RepairItemHashCode", HashCode.ToString());
            // Both behaviors are written only when they differ from the field defaults, which
            // Import leaves in place when the element is missing.
            if (_faultGroupBehavior != FaultGroupBehavior.RetestOnly)
            {
                writer.WriteElementString("FaultGroupBehavior", _faultGroupBehavior.ToXmlString());
            }
            if (_retestBehavior != RetestBehavior.ResetAllTests)
            {
                writer.WriteElementString("RetestBehavior", _retestBehavior.ToXmlString());
            }
            writer.WriteEndElement();
        }

        private void WriteMessageToXml(XmlWriter writer)
        {
            writer.WriteStartElement("Messages");
            foreach (int messageId in Messages)
            {
                writer.WriteElementString("MessageID", messageId.ToString());
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Sets Design, binds description sources to definitions from defaults, and removes message
        /// IDs that allMessages cannot find; allMessages must not be null. With defaults null the
        /// comparison with 1 is false, so the else branch runs and every source gets a null
        /// definition.
        /// </summary>
        public void ValidateGroup(ProjectData design, FaultGroupDefaults defaults, MessagesCollection allMessages)
        {
            Design = design;
            // With one source and one definition, that definition is marked default and bound. A
            // source whose MatchesDefinition is true is removed, leaving the collection empty;
            // otherwise it takes the definition's ID and UseTestConfiguration is turned off.
            if (DescriptionSources.Count == 1 && defaults?.DescriptionSources.Count == 1)
            {
                DescriptionSource ds = DescriptionSources[0];
                DescriptionSourceDefinition def = defaults.DescriptionSources[0];
                def.IsDefault = true;
                ds.Definition = def;
                if (DescriptionSource != null)
                {
                    DescriptionSource.Definition = def;
                }
                if (ds.MatchesDefinition)
                {
                    // After Clear the DescriptionSource getter builds a new detached source on
                    // each read, so each of the two statements below works on a different object.
                    DescriptionSources.Clear();
                    if (DescriptionSource != null)
                    {
                        DescriptionSource.Definition = def;
                        DescriptionSource.SetSourceEqualToDefinition(def);
                    }
                }
                else
                {
                    ds.SourceDefinitionID = def.ID;
                    ds.UseTestConfiguration = false;
                    if (DescriptionSource != null)
                    {
                        DescriptionSource.Definition = def;
                        DescriptionSource.SourceDefinitionID = def.ID;
                        DescriptionSource.UseTestConfiguration = false;
                    }
                }
            }
            else
            {
                int count = DescriptionSources.Count;
                while (--count >= 0)
                {
                    DescriptionSource source = DescriptionSources[count];
                    // Each source gets the definition whose ID equals its SourceDefinitionID; no
                    // match, or no defaults, leaves the definition null.
                    DescriptionSourceDefinition def = defaults?.DescriptionSources.Find(ds => ds.ID == source.SourceDefinitionID);
                    source.Definition = def;
                }
            }
            int msgCount = Messages.Count;
            // Walking from the end keeps the unvisited indices valid while RemoveAt shifts the
            // entries after the removed one.
            while (--msgCount >= 0)
            {
                if (allMessages.Find(Messages[msgCount]) == null)
                {
                    Messages.RemoveAt(msgCount);
                }
            }
        }
        public override string ToString()
        {
            return Name;
        }
    }
}
