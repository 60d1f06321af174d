/*
 * Holds the result of a diagnostic step that ends in a maintenance procedure: the root
 * failure-mode and function IDs it covers, its messages and its suspected connections. State
 * starts empty through Initialize and is then filled either by binary Read or by XML Import
 * followed by ReaderPostProcessing; both paths end with the two set hashes computed when they are
 * still zero. Write emits the versioned record and refreshes the hashes first. IsEquivalent uses
 * counts and hashes as cheap filters before checking membership, and GetRepairItems maps the IDs
 * through the design to a deduplicated, name-sorted item list. Extensions at the end convert
 * NextStepType values to and from their attribute strings.
 */
using EVRALIX.Collections;
using EVRALIX.Common;
using EVRALIX.Enums;
using EVRALIX.Project.Design;
using EVRALIX.Project.IDs;
using EVRALIX.Project.Maintenance;
using EVRALIX.Project.Types;
using EVRALIX.Serialization;
using EVRALIX.Utility;
using EVRALIX.Xml;

namespace EVRALIX.Project.Diagnostics
{
    public class MaintenanceProcedureExecution : StepExecution, IDSISerializer, IXmlReader, IXmlReaderPostProcessing
    {
        public       override ExecutionType ExecutionType { get { return ExecutionType.MaintenanceProcedure; } }
        public              List<Message> Messages { get; set; } = new List<Message>();
        public                        int DiagnosticStep_ID { get; set; }
        public         SortedIntList RootFunction_IDs { get; set; } = new SortedIntList();
        public    SortedIntList RootFailureMode_IDs { get; set; } = new SortedIntList();
        public          SuspectedConnections SuspectedConnections { get; set; } = new SuspectedConnections();

        /// <summary>
        /// Always reads -1, and any assignment is discarded.
        /// </summary>
        public            override int TestID { get { return -1; } set { } }

        /// <summary>
        /// A value of zero in these hashes means "not calculated yet", which
        /// UpdateHashCodesAsRequired relies on; RepairItemsHashCode is set only by
        /// CalculateRepairItemHashCode and is never written by Write.
        /// </summary>
        public                        int RepairItemsHashCode { get; private set; }
        public                        int FailureModesHashCode { get; private set; }
        public                        int FunctionsHashCode { get; private set; }


        #region construction


        public MaintenanceProcedureExecution()
        {
            Initialize();
        }

        public MaintenanceProcedureExecution(int diagnosticStep_ID)
        {
            Initialize();
            DiagnosticStep_ID = diagnosticStep_ID;
        }

        /// <summary>
        /// Replaces every collection with a new empty one and zeroes the hashes, so the next
        /// UpdateHashCodesAsRequired recalculates them.
        /// </summary>
        public void Initialize()
        {
            Messages = new List<Message>();
            ID = 0;
            DiagnosticStep_ID = 0;
            RootFunction_IDs = new SortedIntList();
            RootFailureMode_IDs = new SortedIntList();
            SuspectedConnections = new SuspectedConnections();
            RepairItemsHashCode = 0;
            FailureModesHashCode = 0;
            FunctionsHashCode = 0;
        }

        /// <summary>
        /// The lists are cleared only on an explicit dispose, after the base class has run its own
        /// cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (disposing)
            {
                Messages.Clear();
                RootFunction_IDs.Clear();
                RootFailureMode_IDs.Clear();
            }
        }

        #endregion construction 
        #region Read/Write

        /// <summary>
        /// The version written by Write; Read also accepts 100-level records older than this and
        /// branches on their version.
        /// </summary>
        static readonly short FILEVER = 102;

        /// <summary>
        /// Fields must be read in exactly the order Write produces them. A record older than 101
        /// has no connections, so the current SuspectedConnections is left as it is.
        /// </summary>
        public void Read(ProjectReader reader)
        {
            short version = reader.ReadInt16();
            reader.ReadList<Message>(Messages);
            ID = reader.ReadInt32();
            DiagnosticStep_ID = reader.ReadInt32();
            RootFunction_IDs = reader.ReadSortedIntList();
            RootFailureMode_IDs = reader.ReadSortedIntList();

            if (version >= 101)                                                                                    // SuspectedConnections added ver 101
            {
                reader.ReadClassData<SuspectedConnections>(SuspectedConnections);
            }

            if (version >= 102)
            {
                FailureModesHashCode = reader.ReadInt32();
                FunctionsHashCode = reader.ReadInt32();
            }
            else
            {
                // Records before 102 carry no hashes, so they are derived from the lists that were
                // just read.
                UpdateHashCodesAsRequired();
            }
        }


        /// <summary>
        /// A hash that is already set is kept, so a caller that changes the lists afterwards must
        /// zero it to force a recalculation.
        /// </summary>
        public void UpdateHashCodesAsRequired()
        {
            if (FailureModesHashCode == 0) FailureModesHashCode = CalculateFailureModesHashCode(RootFailureMode_IDs);
            if (FunctionsHashCode == 0) FunctionsHashCode = CalculateFunctionsHashCode(RootFunction_IDs);
        }


        /// <summary>
        /// Additive and order-independent: 13 + 23 × sum of the IDs, for example {2,5} gives 13 +
        /// 46 + 115 = 174. Different sets can collide, because {1,4} and {2,3} both give 128. An
        /// empty list gives 13, never zero.
        /// </summary>
        public static int CalculateFailureModesHashCode(SortedIntList values)
        {
            int hash = 13;

            foreach (int val in values)
            {
                hash += val * 23;
            }

            return hash;
        }


        /// <summary>
        /// Same scheme with other constants: 23 + 29 × sum, for example {3} gives 23 + 87 = 110.
        /// </summary>
        public static int CalculateFunctionsHashCode(SortedIntList values)
        {
            int hash = 23;

            foreach (int val in values)
            {
                hash += val * 29;
            }

            return hash;
        }


        /// <summary>
        /// The returned size is the 2-byte version, four 4-byte ints (ID, DiagnosticStep_ID and the
        /// two hashes), plus the sizes the list and object writers report.
        /// </summary>
        public int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            int size = writer.WriteList<Message>(Messages);
            writer.Write(ID);
            writer.Write(DiagnosticStep_ID);
            size += writer.WriteSortedIntList(RootFunction_IDs);
            size += writer.WriteSortedIntList(RootFailureMode_IDs);
            size += writer.WriteObject(SuspectedConnections);

            // Hashes are filled in before writing, so a saved record never stores an uncalculated
            // zero.
            UpdateHashCodesAsRequired();
            writer.Write(FailureModesHashCode);
            writer.Write(FunctionsHashCode);

            return 2 + 4 + 4 + 4 + 4 + size;
        }

        #endregion ReadWrite
        #region XmlReading / Writing


        /// <summary>
        /// Dispatches on the node name and returns false for names it does not handle. Textual IDs
        /// are resolved through sorted ID tables with FindorAddID, which also registers unknown
        /// names. When MainLoader is null the ID becomes 0. Each repeated RootFunction_ID or
        /// RootFailureMode_ID node adds one entry.
        /// </summary>
        bool IXmlReader.Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("Message"))
            {
                Messages.Add(reader.ReadClassData<Message>(NodeName));
            }
            else if (NodeName.Equals("MaintenanceProcedure_ID"))
            {
                ID = ProjectLoader.MainLoader?.SortedMaintenanceProcedureIDs.FindorAddID(reader.ReadTextNodeValue(NodeName) ?? string.Empty, null) ?? 0;
            }
            else if (NodeName.Equals("DiagnosticStep_ID"))
            {
                // Step IDs come from the procedure ID table instead of MainLoader, so there is no
                // null fallback here.
                DiagnosticStep_ID = DiagProcIDs.ProcIDs.SortedStepIDs.FindorAddID(reader.ReadTextNodeValue(NodeName) ?? string.Empty, null);
            }
            else if (NodeName.Equals("RootFunction_ID"))
            {
                RootFunction_IDs.Add(ProjectLoader.MainLoader?.SortedFunctionIDs.FindorAddID(reader.ReadTextNodeValue(NodeName) ?? string.Empty, null) ?? 0);
            }
            else if (NodeName.Equals("RootFailureMode_ID"))
            {
                RootFailureMode_IDs.Add(ProjectLoader.MainLoader?.SortedFailureModeIDs.FindorAddID(reader.ReadTextNodeValue(NodeName) ?? string.Empty, null) ?? 0);
            }
            else if (NodeName.Equals("SuspectedConnections"))
            {
                reader.ReadObjectData<SuspectedConnections>(SuspectedConnections, NodeName);
            }
            else
            {
                return false;
            }
            return true;
        }

        public void ReaderPostProcessing(MlReader reader)
        {
            // XML carries no hashes, so they are computed once all nodes have been imported.
            UpdateHashCodesAsRequired();
        }

        #endregion XmlReading / Writing 


        /// <summary>
        /// Two executions are equivalent when their failure-mode sets and function sets match. The
        /// hashes must be current for this test to work.
        /// </summary>
        public bool IsEquivalent(MaintenanceProcedureExecution execution)
        {
            // An execution with no roots is never equivalent to anything, even to another empty
            // one.
            if (RootFailureMode_IDs.Count == 0 && RootFunction_IDs.Count == 0) return false;

            if (RootFailureMode_IDs.Count != execution.RootFailureMode_IDs.Count || RootFunction_IDs.Count != execution.RootFunction_IDs.Count) return false;

            // Cheap rejection. Equal hashes do not prove equality, so the membership loops below
            // still run. For {1,4} against {2,3}, the counts and hashes match and the loop rejects
            // at ID 4.
            if (FailureModesHashCode != execution.FailureModesHashCode || FunctionsHashCode != execution.FunctionsHashCode) return false;

            // Walks backwards over this side's IDs. Together with the equal counts, full
            // membership means the sets match when neither list holds duplicates.
            int index = RootFailureMode_IDs.Count;
            while (--index >= 0)
            {
                if (!execution.RootFailureMode_IDs.Contains(RootFailureMode_IDs[index])) return false;
            }

            index = RootFunction_IDs.Count;
            while (--index >= 0)
            {
                if (!execution.RootFunction_IDs.Contains(RootFunction_IDs[index])) return false;
            }
            return true;
        }

        /// <summary>
        /// Copies the procedure's repair-item hash; a null procedure leaves the previous value
        /// unchanged.
        /// </summary>
        public void CalculateRepairItemHashCode(MaintenanceProcedure? maintenanceProcedure)
        {
            if (maintenanceProcedure != null) 
                RepairItemsHashCode = maintenanceProcedure.RepairItemHashCode;
        }

        /// <summary>
        /// For each root ID, looks up the failure mode or function and takes its owning item. The
        /// owner is either the parent object itself when it is an Item, or the ParentItem of an
        /// ItemObject. That item is mapped to its design repair item, or used itself when there is
        /// none. IDs that are not found and objects with no parent are skipped.
        /// </summary>
        public List<Item> GetRepairItems(ProjectData design)
        {
            // Shared by both loops, so an item reached through a failure mode and a function is
            // listed once, as the first object found.
            SortedIntList repair_ids = new SortedIntList();
            List<Item> repairItems = new List<Item>();

            foreach (int id in RootFailureMode_IDs)
            {
                FailureMode? fm = design.FailureModes.Find(id);
                if (fm != null && fm.ParentItemObject != null)
                {
                    // The Item test comes first, so a parent that is an Item is used directly and
                    // is not walked up through ParentItem.
                    if (fm.ParentItemObject is Item item1)
                    {
                        Item? repairItem = design.GetRepairItem(item1);                                                         // Try to obtain the repair item
                        if (repairItem == null) repairItem = item1;                                                             // the given 'design repair item' may be null so we cannot just assign to the list 
                        if (repairItem != null && !repair_ids.Contains(repairItem.ID))                                          // ... if there were no items in the design folder we must use the one given
                        {
                            repair_ids.Add(repairItem.ID);
                            repairItems.Add(repairItem);
                        }
                    }
                    else if (fm.ParentItemObject is ItemObject obj )
                    {
                        Item? parent = obj.ParentItem;
                        if (parent != null)
                        {
                            Item? repairItem = design.GetRepairItem(parent);                                                         // Try to obtain the repair item
                            if (repairItem == null) repairItem = parent;                                                             // the given 'design repair item' may be null so we cannot just assign to the list 
                            if (repairItem != null && !repair_ids.Contains(repairItem.ID))                                          // ... if there were no items in the design folder we must use the one given
                            {
                                repair_ids.Add(repairItem.ID);
                                repairItems.Add(repairItem);
                            }
                        }
                    }
                }
            }
            // Same resolution as for failure modes, applied to the root functions.
            foreach (int id in RootFunction_IDs)
            {
                Function? fn = design.Functions.Find(id);
                if (fn != null && fn.ParentItemObject != null)
                {
                    if (fn.ParentItemObject is Item item1)
                    {
                        Item? repairItem = design.GetRepairItem(item1);                                                         // Try to obtain the repair item
                        if (repairItem == null) repairItem = item1;                                                             // the given 'design repair item' may be null so we cannot just assign to the list 
                        if (repairItem != null && !repair_ids.Contains(repairItem.ID))                                          // ... if there were no items in the design folder we must use the one given
                        {
                            repair_ids.Add(repairItem.ID);
                            repairItems.Add(repairItem);
                        }
                    }
                    else if (fn.ParentItemObject is ItemObject obj)
                    {
                        Item? parent = obj.ParentItem;
                        if (parent != null)
                        {
                            Item? repairItem = design.GetRepairItem(parent);                                                         // Try to obtain the repair item
                            if (repairItem == null) repairItem = parent;                                                             // the given 'design repair item' may be null so we cannot just assign to the list 
                            if (repairItem != null && !repair_ids.Contains(repairItem.ID))                                          // ... if there were no items in the design folder we must use the one given
                            {
                                repair_ids.Add(repairItem.ID);
                                repairItems.Add(repairItem);
                            }
                        }
                    }
                }
            }

            // The result is ordered by name through StringUtil.PartialCompare, whatever order the
            // IDs were found in.
            repairItems.Sort(SortItemsByName);

            return repairItems;
        }

        int SortItemsByName(Item i1, Item i2)
        {
            return StringUtil.PartialCompare(i1.Name, i2.Name);
        }
    }

    public static class NextStepTypeExtensions
    {
        /// <summary>
        /// Returns the first StringValueAttribute text declared on the enum member. A value that is
        /// not a named member, or a member without the attribute, yields an empty string.
        /// </summary>
        public static string ToXmlString(this NextStepType val)
        {
            System.Reflection.FieldInfo? fi = val.GetType().GetField(val.ToString());
            if (fi == null) return string.Empty;

            StringValueAttribute[] attributes = (StringValueAttribute[])fi.GetCustomAttributes(typeof(StringValueAttribute), false);
            return attributes.Length <= 0 ? "" : attributes[0].StringValue;
        }

        public static bool IsPassTest(this NextStepType val)
        {
            return val == NextStepType.TestPassed;
        }

        public static bool IsFailTest(this NextStepType val)
        {
            return val == NextStepType.TestFailed;
        }
    }


    public class NextStepTypeClass
    {
        /// <summary>
        /// Scans every enum value and compares its XML string exactly, with case sensitivity. An
        /// empty input matches the first member that has no attribute, and any input that matches
        /// nothing falls back to TestPassed.
        /// </summary>
        public static NextStepType ParseString(string val)
        {
            foreach (NextStepType type in Enum.GetValues(typeof(NextStepType)))
            {
                if (type.ToXmlString().Equals(val))
                    return type;
            }
            return NextStepType.TestPassed;
        }
    }
}
