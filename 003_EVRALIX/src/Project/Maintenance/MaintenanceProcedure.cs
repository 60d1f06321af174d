using System.Collections.Generic;
using System.Linq;

using EVRALIX.Collections;
using EVRALIX.Project.Design;
using EVRALIX.Project.IDs;
using EVRALIX.Project.Types;
using EVRALIX.Serialization;
using EVRALIX.Workbench;
using EVRALIX.Workbench.Defaults;
using EVRALIX.Xml;

namespace EVRALIX.Project.Maintenance
{
    /// <summary>
    /// A maintenance procedure of the design: the actions (adjust, repair, replace, inspect) taken on
    /// design items, with a name, description and attributes.
    /// </summary>
    public class MaintenanceProcedure : IID, IDSISerializer, IXmlReader
    {
        static readonly short FILEVER = 100;

        public int ID { get; set; }
        public string Name { get; set; } = string.Empty;
        public string Description { get; set; } = string.Empty;
        public MaintenanceActionCollection Actions { get; private set; } = new MaintenanceActionCollection();
        public AttributeCollection Attributes { get; private set; } = new AttributeCollection();

        /// <summary>
        /// The design items the actions work on, by ID.
        /// </summary>
        public SortedIntList RepairItems
        {
            get
            {
                var ids = new SortedIntList();
                foreach (MaintenanceAction action in Actions)
                    if (!ids.Contains(action.DesignItem))
                        ids.Add(action.DesignItem);
                return ids;
            }
        }

        /// <summary>
        /// The hash of RepairItems, as a fault group computes it for its own repair items.
        /// </summary>
        public int RepairItemHashCode => FaultGroup.CalculateRepairItemsHashCode(RepairItems);

        /// <summary>
        /// The design items of the actions that exist in the design, once each, sorted by name.
        /// </summary>
        public List<Item> GetRepairItems(ProjectData design)
        {
            var items = new List<Item>();
            foreach (int id in RepairItems)
            {
                Item? item = design?.Items.Find(id);
                if (item != null)
                    items.Add(item);
            }
            items.Sort((a, b) => string.Compare(a.Name, b.Name, System.StringComparison.CurrentCulture));
            return items;
        }

        /// <summary>
        /// A fault group name from the actions, such as "Replace R1, Adjust C2"; the procedure
        /// name when no action names an item of the design.
        /// </summary>
        public string FaultGroupNameFromActions(FaultGroup group, ProjectData design, DiagnosticDefaults defaults)
        {
            string name = string.Join(", ", ActionTexts(design));
            return name.Length > 0 ? name : Name;
        }

        public string FaultGroupNameFromActions(FaultGroup group, WorkbenchDiagnostic diagnostic)
        {
            return FaultGroupNameFromActions(group, diagnostic?.Design, null);
        }

        /// <summary>
        /// The procedure description followed by one line per action.
        /// </summary>
        public string FaultGroupDescriptionFromActions(FaultGroup group, WorkbenchDiagnostic diagnostic)
        {
            var lines = new List<string>();
            if (!string.IsNullOrEmpty(Description))
                lines.Add(Description);
            lines.AddRange(ActionTexts(diagnostic?.Design));
            return string.Join(System.Environment.NewLine, lines);
        }

        IEnumerable<string> ActionTexts(ProjectData design)
        {
            foreach (MaintenanceAction action in Actions)
            {
                Item? item = design?.Items.Find(action.DesignItem);
                if (item != null)
                    yield return action.MainteanceType.ToDisplayValue() + " " + item.Name;
            }
        }

        #region file storage
        public void Read(ProjectReader reader)
        {
            reader.ReadInt16(); // file version
            ID = reader.ReadInt32();
            Name = reader.ReadString();
            Description = reader.ReadString();
            reader.ReadList(Actions);
            reader.ReadClassData(Attributes);
        }

        public int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            writer.Write(ID);
            int size = writer.WriteString(Name);
            size += writer.WriteString(Description);
            size += writer.WriteList(Actions);
            size += writer.WriteObject(Attributes);
            return 6 + size;
        }
        #endregion

        public bool Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("MaintenanceProcedure_ID"))
                ID = ProjectLoader.MainLoader?.SortedMaintenanceProcedureIDs.FindorAddID(reader.ReadTextNodeValue(NodeName) ?? string.Empty, null) ?? 0;
            else if (NodeName.Equals("Name"))
                Name = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals("Description"))
                Description = reader.ReadTextNodeValueWithWhiteSpace(NodeName) ?? string.Empty;
            else if (NodeName.Equals("MaintenanceAction"))
                Actions.Add(reader.ReadClassData<MaintenanceAction>(NodeName));
            else if (NodeName.Equals("MaintenanceProcedure_Attribute"))
                Attributes.Add(reader.ReadClassData<Attr>(NodeName));
            else
                return false;
            return true;
        }
    }
}
