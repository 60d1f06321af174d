/*
 * Holds the identifier records used when reading a diagnostic project. DiagStratIDs reads a
 * strategy's name and its procedures from an MlReader. Each DiagProcIDs reads its own procedure
 * ID, steps and outcomes. ParseDiagProcIDArrayToInt then turns the procedure IDs into integers,
 * falling back to sequential numbers when any ID is not numeric. While a procedure is read, its
 * IDChecker carries the current step's ID and usage flags from ImportStepIDs back to
 * ImportDiagnosticProjectIDs. The remaining types are lookup structures: several lists kept sorted
 * by a key through a binary insert that refuses duplicate keys and a matching binary search, plus
 * hash buckets, ID pairs and the IDType bit-pattern constants.
 */
using EVRALIX.Collections;
using EVRALIX.Project.Design;
using EVRALIX.Serialization;
using EVRALIX.Xml;
using System;
using System.Collections.Generic;

namespace EVRALIX.Project.IDs
{
    /// <summary>
    /// Collects one diagnostic procedure's ID together with facts about its steps and outcomes;
    /// Int_ID stays 0 until the owning strategy runs ParseDiagProcIDArrayToInt.
    /// </summary>
    public class DiagProcIDs
    {
        public int Int_ID { get; set; }
        public string DiagML_ID { get; set; } = string.Empty;
        public SortedIDHashList SortedStepIDs { get; set; } = new SortedIDHashList(IDType.DiagStep);
        public SortedIDHashList SortedOutcomeIDs { get; set; } = new SortedIDHashList(IDType.DiagOutcome);

        internal static readonly string Error_DiagProcIDs = "Error - DiagnosticProcedure ID Parse Error";
        internal static readonly string Error_StepID = "Error - DiagnosticStep ID Parse Error";
        internal static readonly string Error_DiagOutcomeID = "Error - DiagnosticOutcome ID Parse Error";

        /// <summary>
        /// Shared static instance, separate from the instances DiagStratIDs creates for each
        /// procedure it reads.
        /// </summary>
        public static DiagProcIDs ProcIDs { get; set; } = new DiagProcIDs();
        /// <summary>
        /// Scratch state for the step being read: ImportDiagnosticProjectIDs clears it before each
        /// step and ImportStepIDs fills it in.
        /// </summary>
        public IDChecker IDChecker = new IDChecker(string.Empty);

        public DiagProcIDs() 
        {
            Initialize();
        }
        /// <summary>
        /// Restores all state, including a fresh IDChecker; the empty ID makes that checker start
        /// with CanParse false and IntID -1.
        /// </summary>
        public void Initialize()
        {
            DiagML_ID = "";
            Int_ID = 0;
            SortedStepIDs = new SortedIDHashList(IDType.DiagStep);
            SortedOutcomeIDs = new SortedIDHashList(IDType.DiagOutcome);
            IDChecker = new IDChecker(string.Empty);
        }

        /// <summary>
        /// Hands each child element up to EndNode to ImportDiagnosticProjectIDs, with
        /// Error_DiagProcIDs as the message for a failed read; the result is whatever
        /// ReadIdDataFalse returns.
        /// </summary>
        public bool ParseDiagnosticProjectIDs(MlReader reader, string EndNode)
        {
            return reader.ReadIdDataFalse(ImportDiagnosticProjectIDs, EndNode, Error_DiagProcIDs);
        }
        /// <summary>
        /// Returns false for element names it does not know, so the reader can treat them as
        /// unhandled; handled elements return true and report their own success through succeeded.
        /// </summary>
        private bool ImportDiagnosticProjectIDs(MlReader reader, string NodeName, ref bool succeeded)
        {

            if (NodeName.Equals("DiagnosticProcedure_ID"))
            {
                DiagML_ID = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
                succeeded = true;
            }
            else if (NodeName.Equals("DiagnosticStep"))
            {
                // Setting the ID through the property also clears IsUsed, so flags from the
                // previous step cannot carry over into this one.
                IDChecker.DiagMLID = string.Empty;
                reader.ReadIdDataFalse(ImportStepIDs, NodeName, Error_StepID);
                // A step without a DiagnosticStep_ID element leaves the ID empty, which clears
                // succeeded for the whole procedure.
                bool used = ! IDChecker.DiagMLID.Equals(string.Empty);
                succeeded = succeeded & used;
                // Only a step with an ID and at least one execution element is counted. For
                // example, ID "12" with a TestExecution adds one, while ID "12" with no execution
                // adds none. A counted step whose ID is not an integer marks the whole step list
                // as non-numeric, which then makes ImportStepIDs skip other elements.
                if (used && IDChecker.IsUsed)
                { 
                    SortedStepIDs.Count++;
                    if (!IDChecker.CanParse)
                        SortedStepIDs.CanParse = false;
                }
                
            }
            else if (NodeName.Equals("Outcome"))
            {
                // Outcome success is folded in with a non-short-circuit AND, so an earlier failure
                // is kept and the outcome is still read.
                succeeded = succeeded & reader.ReadIdDataFalse(ImportOutcomeIDs, NodeName, Error_DiagOutcomeID);
            }
            else
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Records the step ID and whether any execution element exists. Because assigning DiagMLID
        /// resets IsUsed, an execution element only counts if it comes after DiagnosticStep_ID
        /// inside the step.
        /// </summary>
        private bool ImportStepIDs(MlReader reader, string NodeName, ref bool succeeded)
        {
            
            // Once the list is known to be non-numeric, elements other than the step ID and the
            // executions are skipped instead of parsed, and the node still counts as handled.
            if (!SortedStepIDs.CanParse && !NodeName.Equals("DiagnosticStep_ID")
                && !NodeName.Equals("TestExecution") && !NodeName.Equals("MaintenanceProcedureExecution")
                && !NodeName.Equals("DiagnosticProcedureExecution"))
            {
                reader.ReadToEndElement(NodeName);
                succeeded = true;
                return true;
            }

            if (NodeName.Equals("DiagnosticStep_ID"))
            {
                // The setter also derives CanParse and IntID from the text: "7" gives IntID 7, and
                // "S7" gives -1.
                IDChecker.DiagMLID = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("TestExecution"))
            {
                // Any of the three execution kinds marks the step as used; their content is not
                // read here.
                IDChecker.IsUsed = true;
            }
            else if (NodeName.Equals("MaintenanceProcedureExecution"))
            {
                IDChecker.IsUsed = true;
            }
            else if (NodeName.Equals("DiagnosticProcedureExecution"))
            {
                IDChecker.IsUsed = true;
            }
            else
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Checks that outcome IDs are integers. Once one fails, every later outcome child is
        /// skipped and counted as handled, so only the first non-numeric ID has an effect.
        /// </summary>
        private bool ImportOutcomeIDs(MlReader reader, string NodeName, ref bool succeeded)
        {
            if (!SortedOutcomeIDs.CanParse)
            {
                reader.ReadToEndElement(NodeName);
                succeeded = true;
                return true;
            }

            if (NodeName.Equals("Outcome_ID"))
            {
                int outcomeID;
                // Only whether the text parses is recorded on SortedOutcomeIDs; succeeded is set
                // either way.
                if (!int.TryParse(reader.ReadTextNodeValue(NodeName) ?? string.Empty, out outcomeID))
                    SortedOutcomeIDs.CanParse = false;
                succeeded = true;
            }
            else
            {
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Reads one diagnostic strategy's name and its procedures, then gives each procedure an
    /// integer ID.
    /// </summary>
    public class DiagStratIDs
    {
        /// <summary>
        /// Shared static instance with no initializer, so it is null until something assigns it.
        /// </summary>
        public static DiagStratIDs StratIDs { get; set; }

        public string Name { get; set; }= string.Empty;
        public List<DiagProcIDs> DiagnosticProcedureIDs { get; set; } = new List<DiagProcIDs>();
         internal static readonly string Error_DiagnosticStrategyIDs = "Error - DiagnosticStrategy ID Parse Error";

        public DiagStratIDs()
        {
        }

        public bool ParseDiagnosticStrategyIDs(MlReader reader, ref string EndNode)
        {
            // The Int_ID assignment below runs even when this read failed, so procedures read
            // before a failure still get numbers; the next free number it returns is not kept.
            bool successful = reader.ReadIdDataFalse(ImportDiagnosticStrategyIDs, EndNode, Error_DiagnosticStrategyIDs);
            // Now parse the Diagnostic ML IDs into integers
            ParseDiagProcIDArrayToInt(DiagnosticProcedureIDs, IDType.DiagProcedure);
            return successful;
        }
        private bool ImportDiagnosticStrategyIDs(MlReader reader, string NodeName, ref bool succeeded)
        {

            if (NodeName.Equals("Name"))
            {
                Name = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
                succeeded = true;
            }
            else if (NodeName.Equals("DiagnosticProcedure"))
            {
                // Each DiagnosticProcedure element gets a fresh DiagProcIDs, which is added to the
                // list even if its parse failed.
                DiagProcIDs ProcIDs = new DiagProcIDs();
                succeeded = succeeded & ProcIDs.ParseDiagnosticProjectIDs(reader, NodeName);
                DiagnosticProcedureIDs.Add(ProcIDs);
            }
            else
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Parse the diagnostic ML ID's into integers. If any ID cannot be parsed as an integer,
        /// all of them are numbered sequentially from StartID.
        /// </summary>
        public static int ParseDiagProcIDArrayToInt(List<DiagProcIDs> IDArray, int StartID)
        {
            bool CanParse = true;
            // Get the count
            int ItemCount = IDArray.Count;
            // See if all of the ids can be parsed as int, if so skip the remainder
            for (int i = 0; i < ItemCount; i++)
            {
                int value;
                if (!int.TryParse(IDArray[i].DiagML_ID, out value))
                {
                    CanParse = false;
                    break;
                }
                else
                {
                    IDArray[i].Int_ID = value;
                }
            }
            if (!CanParse)
            {
                for (int i = 0; i < ItemCount; i++)
                {
                    IDArray[i].Int_ID = StartID++;
                }
            }
            return StartID;
        }

        /// <summary>
        /// Scans from the end, so with duplicate DiagML_IDs the last one read wins; 0 means no
        /// match, which is also the value of an Int_ID never assigned.
        /// </summary>
        public int GetDiagProcID(string DiagML_ID)
        {
            int idx = DiagnosticProcedureIDs.Count;
            while (--idx >= 0)
            {
                if (DiagnosticProcedureIDs[idx].DiagML_ID.Equals(DiagML_ID))
                    return DiagnosticProcedureIDs[idx].Int_ID;
            }
            return 0;
        }
        /// <summary>
        /// Same backward scan keyed on the integer ID; returns null when nothing matches.
        /// </summary>
        public DiagProcIDs? GetDiagProcIDs(int Int_ID)
        {
            int idx = DiagnosticProcedureIDs.Count;
            while (--idx >= 0)
            {
                if (DiagnosticProcedureIDs[idx].Int_ID.Equals(Int_ID))
                    return DiagnosticProcedureIDs[idx];
            }
            return null;
        }
    }

    /// <summary>
    /// Pairs a DiagML_ID string with an integer ID, a hash of the string and an optional payload
    /// object; Int_ID starts at 0 in the one-argument form.
    /// </summary>
    public class ID
    {
        public string DiagML_ID { get; set; }
        public int Int_ID { get; set; }
        public int HashCode { get; set; }
        public object? IDObject { get; set; }

        public ID(string DiagML_ID)
        {
            this.DiagML_ID = DiagML_ID;
            this.Int_ID = 0;
            // The hash comes from the string itself, so equal DiagML_ID strings always get equal
            // HashCode values.
            HashCode = DiagML_ID.GetHashCode();
            IDObject = null;
        }
        public ID(string DiagML_ID, int ID, int hashCode, object IDObject)
        {
            this.DiagML_ID = DiagML_ID;
            this.Int_ID = ID;
            HashCode = DiagML_ID.GetHashCode();
            this.IDObject = IDObject;
        }
    }

    /// <summary>
    /// Tracks one ID string together with whether it parses as an int and whether it has been used;
    /// the setter keeps the derived values in step with the string.
    /// </summary>
    public class IDChecker
    {
        public string DiagMLID
        {
            get { return diagMLID; }
            // Every assignment resets IsUsed and recomputes CanParse and IntID: "42" gives
            // CanParse true and IntID 42, while "" or "A1" gives false and -1.
            set
            {
                diagMLID = value;
                IsUsed = false;
                int i;
                CanParse = int.TryParse(value, out i);
                if (CanParse)
                {
                    IntID = i;
                }
                else
                {
                    IntID = -1;
                }
            }
        }
        private string diagMLID = string.Empty;
        public int IntID { get; set; }
        
        public bool IsUsed { get; set; }
        public bool CanParse { get; set; }

        public IDChecker(string diagMLID)
        {
            // Goes through the property so a new checker already has its derived fields set.
            DiagMLID = diagMLID;
        }
    }

    /// <summary>
    /// Links a DiagML_ID to an external ID string; Int_ID starts at 0.
    /// </summary>
    internal class IDExt
    {
        internal string DiagML_ID { get; set; }
        internal string Ext_ID { get; set; }
        internal int Int_ID { get; set; }

        internal IDExt(string DiagML_ID, string Ext_ID)
        {
            this.DiagML_ID = DiagML_ID;
            this.Ext_ID = Ext_ID;
            this.Int_ID = 0;
        }
    }

    /// <summary>
    /// Bucket of ID objects that share a hash, seeded with one entry whose HashCode becomes the
    /// bucket's.
    /// </summary>
    public class IDHashList
    {
        public List<ID> IDs { get; private set; }
        public int HashCode { get; private set; }

        public IDHashList(ID idobject)
        {
            IDs = new List<ID> { idobject };
            HashCode = idobject.HashCode;
        }
    }

    /// <summary>
    /// Copies an item's IDs and builds a 64-bit key, LongID, used to keep these maps sorted.
    /// </summary>
    public class IDItemMap
    {
        public int ID { get; set; }
        public int eXpressID { get; set; }
        public string Hier_ExtID { get; set; }
        public int HashCode { get; set; }
        public Int64 LongID { get; set; }
        public List<IDObjectMap> Objects { get; set; }

        public IDItemMap(Item item)
        {
            ID = item.ID;
            eXpressID = item.eXpressID;
            Hier_ExtID = item.Hier_Ext_ID;
            HashCode = Hier_ExtID.GetHashCode();
            // Puts the Hier_ExtID hash in the upper 32 bits and eXpressID in the lower ones; hash
            // 3 and eXpressID 5 give 3 * 2^32 + 5 = 12884901893. Distinct items with the same hash
            // and eXpressID end up with the same LongID.
            LongID = (Int64)HashCode << 32 | (Int64)eXpressID;
            Objects = new List<IDObjectMap>();
            // Object entries are copied only when the item has more than one object, so an item
            // with zero or one object keeps an empty list.
            if (item.Objects.Count > 1)
            {
                foreach (ItemObject itemObject in item.Objects)
                    Objects.Add(new IDObjectMap(itemObject));
            }
        }
    }
    /// <summary>
    /// Keeps IDItemMap entries in ascending LongID order with at most one entry per LongID; Add and
    /// both Find overloads depend on that order.
    /// </summary>
    public class IDItemMapList
    {
        private readonly List<IDItemMap> _list = new List<IDItemMap>();
        public IDItemMapList() { }
        public bool Add(Item item)
        {
            IDItemMap listItem = new IDItemMap(item);
            Int64 LongID = listItem.LongID;

            // Binary insert
            int left = 0;
            int mid;
            int R = _list.Count;
            int last = R;

            // Lower-bound search: left ends at the first entry whose LongID is not smaller than
            // the key, or at Count. With keys 3, 7, 9, a key of 7 stops at index 1 and finds the
            // existing 7, while a key of 8 stops at index 2 and is inserted before 9.
            while (left < R)
            {
                mid = left + ((R - left) / 2);
                if (_list[mid].LongID < LongID)
                    left = mid + 1;
                else
                    R = mid;
            }
            if (left < last && _list[left].LongID == LongID)
                return false; // non-Unique value
            if (left >= last)  // Insert at ending or empty list
                _list.Add(listItem);
            else // Insert in middle
                _list.Insert(left, listItem);
            return true;
        }
        public IDItemMap? Find(Item item)
        {
            // A temporary map is built only to compute the same LongID that Add used.
            IDItemMap newItem = new IDItemMap(item);
            Int64 LongID = newItem.LongID;

            int left = 0;
            int mid;
            int R = _list.Count;
            int last = R;

            while (left < R)
            {
                mid = left + ((R - left) / 2);
                if (_list[mid].LongID < LongID)
                    left = mid + 1;
                else
                    R = mid;
            }
            if (left < last && _list[left].LongID == LongID)
                return _list[left];
            else
                return null;
        }
        public IDItemMap? Find(int eXpressID, string hier_Ext_ID)
        {
            // Rebuilds the key exactly as the IDItemMap constructor does, so it finds entries
            // added from an Item with these values.
            Int64 LongID = (Int64)hier_Ext_ID.GetHashCode() << 32 | (Int64)eXpressID;

            int left = 0; // Left
            int mid;
            int R = _list.Count;
            int last = R;

            while (left < R)
            {
                mid = left + ((R - left) / 2);
                if (_list[mid].LongID < LongID)
                    left = mid + 1;
                else
                    R = mid;
            }
            if (left < last && _list[left].LongID == LongID)
                return _list[left];
            else
                return null;
        }
    }

    /// <summary>
    /// Pairs an old integer ID with its replacement.
    /// </summary>
    public class IDMap
    {
        public int OldID { get; set; }
        public int NewID { get; set; }
        public IDMap(int oldID, int newID)
        {
            OldID = oldID;
            NewID = newID;
        }
        /// <summary>
        /// Returns a new instance on every call, so changing one does not affect later callers.
        /// </summary>
        public static IDMap Empty { get { return new IDMap(0, 0); } }
    }
    /// <summary>
    /// List of IDMap entries sorted ascending by OldID with each OldID unique, so enumeration
    /// yields the mappings in OldID order.
    /// </summary>
    public class IDMapList : IEnumerable<IDMap>
    {
        private readonly List<IDMap> _list = new List<IDMap>();
        public IDMapList() { }
        public bool Add(IDMap idMap)
        {
            int OldID = idMap.OldID;

            // Binary insert
            int left = 0;
            int mid;
            int R = _list.Count;
            int last = R;

            while (left < R)
            {
                mid = left + ((R - left) / 2);
                if (_list[mid].OldID < OldID)
                    left = mid + 1;
                else
                    R = mid;
            }
            // A second mapping for the same OldID is refused, and the first one is kept.
            if (left < last && _list[left].OldID == OldID)
                return false; // non-Unique value
            if (left >= last)  // Insert at ending or empty list
                _list.Add(idMap);
            else // Insert in middle
                _list.Insert(left, idMap);
            return true;
        }
        public IDMap? Find(int oldID)
        {
            // Binary search (list must be sorted)
            int left = 0;
            int mid;
            int R = _list.Count;
            int last = R;
            while (left < R)
            {
                mid = left + ((R - left) / 2);
                if (_list[mid].OldID < oldID)
                    left = mid + 1;
                else
                    R = mid;
            }
            // Null means the old ID has no mapping.
            if (left < last && _list[left].OldID == oldID)
                return _list[left];
            else
                return null;

        }

        public IEnumerator<IDMap> GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _list.GetEnumerator();
        }
    }
    public class IDObjectMap
    {
        public int ID { get; set; }
        public int eXpressID { get; set; }
        public IDObjectMap(ItemObject itemObject)
        {
            ID = itemObject.ID;
            eXpressID = itemObject.eXpressID;
        }
    }
    /// <summary>
    /// Groups objects under one integer ID, starting with the object given to the constructor; Add
    /// returns whatever References.Add returns.
    /// </summary>
    public class IDObjectReference<T> : IEnumerable<T> where T : class, IID, IDSISerializer, IDSIEmbeddedSerializer, new()
    {
        public int ID { get; private set; }
        public SortedIIDList<T> References { get; private set; }
        public IDObjectReference(int id, T referenceObject)
        {
            ID = id;
            References = new SortedIIDList<T> { referenceObject };
        }
        public bool Add(T item)
        {
            return References.Add(item);
        }
        public IEnumerator<T> GetEnumerator()
        {
            return References.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return References.GetEnumerator();
        }
        System.Collections.Generic.IEnumerator<T> System.Collections.Generic.IEnumerable<T>.GetEnumerator()
        {
            return References.GetEnumerator();
        }
    }

    /// <summary>
    /// Type codes built only from bits 16 to 26, so the low 16 bits of each are zero. Composite
    /// codes OR several bits together: Net is Port plus Object, and DiagProcedure is 1 &lt;&lt; 24
    /// plus 1 &lt;&lt; 20, which is 17825792.
    /// </summary>
    public class IDType
    {
        internal static readonly int TestResultsReferences = 1 << 16;
        internal static readonly int Hier       = 1 << 17;
        internal static readonly int Object     = 1 << 20;
        internal static readonly int Port       = 1 << 21; 
        internal static readonly int Net        = 1 << 21 | 1 << 20;
        internal static readonly int InputFunction = 1 << 22; 
        internal static readonly int OutputFunction = 1 << 22 | 1 << 20;
        internal static readonly int TestGroup = 1 << 22 | 1 << 21 | 1 << 20; 
        internal static readonly int Test       = 1 << 23; 
        internal static readonly int Attribute  = 1 << 23 | 1 << 20;
        internal static readonly int FailureMode = 1 << 23 | 1 << 21;
        internal static readonly int DiagStrategy = 1 << 24;
        internal static readonly int DiagProcedure = 1 << 24 | 1 << 20;
        internal static readonly int DiagStep = 1 << 24 | 1 << 21;
        internal static readonly int Annotation = 1 << 24 | 1 << 21 | 1 << 20 | 1 << 18 | 1 << 16;
        internal static readonly int Item       = 1 << 24 | 1 << 22;
        internal static readonly int IoObject   = 1 << 24 | 1 << 23;

        internal static readonly int DocumentView               = 1 << 24 | 1 << 23 | 1 << 21;
        internal static readonly int DiagOutcome                = 1 << 24 | 1 << 23 | 1 << 22;
        internal static readonly int DiagExecution              = 1 << 24 | 1 << 23 | 1 << 22 | 1 << 21;
        internal static readonly int MaintenanceProcedure       = 1 << 25;
        internal static readonly int Interpretation             = 1 << 25 | 1 << 21;
        internal static readonly int EquivalentStep             = 1 << 25 | 1 << 21 | 1 << 20;
        internal static readonly int Conditions                 = 1 << 26 | 1 << 25 | 1 << 24 | 1 << 21;
        internal static readonly int Resources                  = 1 << 26 | 1 << 25 | 1 << 24 | 1 << 21 | 1 << 20;
        public static readonly int ItemAspects                  = 1 << 25 | 1 << 23;
    }

    /// <summary>
    /// Bucket of IID objects filed under a hash the caller supplies; nothing here checks that added
    /// objects match that hash.
    /// </summary>
    public class IIDHashCollection
    {
        private List<IID> IIDObjects { get; set; }
        public int HashCode { get; private set; }
        public IIDHashCollection(IID iidObject, int hashCode)
        {
            IIDObjects = new List<IID> { iidObject };
            HashCode = hashCode;
        }
        public void Add(IID iidObject)
        {
            IIDObjects.Add(iidObject);
        }
        /// <summary>
        /// Linear scan returning the first object whose Name equals the given string exactly, or
        /// null.
        /// </summary>
        public IID? GetIIDObjectByName(string name)
        {
            foreach (IID iidObject in IIDObjects)
            {
                if (iidObject.Name.Equals(name))
                    return iidObject;
            }
            return null;
        }
    }

    /// <summary>
    /// Bucket of IIDListObject entries filed under a hash the caller supplies.
    /// </summary>
    public class IIDHashList
    {
        public List<IIDListObject> IDObjects { get; private set; }
        public int HashCode { get; private set; }
        public object HashItem { get; private set; }

        public IIDHashList(IIDListObject iidObject, int hashCode)
        {
            IDObjects = new List<IIDListObject> { iidObject };
            HashCode = hashCode;
        }

        /// <summary>
        /// Returns every entry whose ID list equals iidList by SortedIntList.Equals, because a
        /// shared hash alone does not prove the lists are equal; an empty result means none
        /// matched.
        /// </summary>
        public List<IIDListObject> FindEquivalents(SortedIntList iidList)
        {
            List<IIDListObject> list = new List<IIDListObject>();
            foreach (IIDListObject iidObject in IDObjects)
            {
                // Check for equality to make sure that the objects contain the same comparables
                if (iidObject.Equals(iidList))
                    list.Add(iidObject);
            }
            return list;
        }
    }
    /// <summary>
    /// Couples an IID object with a sorted list of integer IDs; the one-argument form starts with
    /// an empty list.
    /// </summary>
    public class IIDListObject
    {
        public IID IIDObject { get; set; }
        public SortedIntList IDList { get; set; }
        public IIDListObject(IID iidObject, SortedIntList idList)
        {
            IIDObject = iidObject;
            IDList = idList;
        }
        public IIDListObject(IID iidObject)
        {
            IIDObject = iidObject;
            IDList = new SortedIntList();
        }
        /// <summary>
        /// This is an overload taking a SortedIntList, not an override of object.Equals, and it
        /// compares only the ID lists.
        /// </summary>
        public bool Equals(SortedIntList compareList)
        {
            return IDList.Equals(compareList);
        }
    }

    /// <summary>
    /// Holds two references under one 64-bit key built from two IDs.
    /// </summary>
    public class LongIDObjectReference<T1, T2>
        where T1 : class, IID, IDSISerializer, new ()
        where T2 : class, new ()
    {
        public ulong ID { get; private set; }
        public T1 Reference1 { get; private set; }
        public T2 Reference2 { get; private set; }
        public LongIDObjectReference(ulong id, T1 reference1, T2 reference2)
        {
            ID = id;
            Reference1 = reference1;
            Reference2 = reference2;
        }
        public LongIDObjectReference(int id1, int id2, T1 reference1, T2 reference2)
        {
            ulong newID1 = (ulong)id1;
            ulong newID2 = (ulong)id2;
            // Puts id1 in the upper 32 bits and id2 in the lower ones; id1 2 and id2 7 give
            // 8589934599.
            ID = (newID1 << 32) | (newID2);
            Reference1 = reference1;
            Reference2 = reference2;
        }
    }

/// <summary>
/// List of pair references kept in ascending ID order with unique IDs, so entries are ordered by
/// the first ID and then the second, each compared as unsigned.
/// </summary>
public class LongSortedIDObjectReference<T1, T2> : IEnumerable<LongIDObjectReference<T1, T2>>
    where T1 : class, IID, IDSISerializer, new ()
    where T2 : class, new ()
    {
        private readonly List<LongIDObjectReference<T1, T2>> _list = new List<LongIDObjectReference<T1, T2>>();
        public LongSortedIDObjectReference() { }
        public bool AddReference(int ID1, int ID2, T1 reference1, T2 reference2)
        {
            // Casting through uint keeps each ID to 32 bits, so a negative ID does not spill into
            // the other half: ID1 1 and ID2 -1 give 0x00000001FFFFFFFF.
            ulong ID = (ulong)(uint)ID1 << 32 | (uint)ID2;
            return AddReference(ID, reference1, reference2);
        }
        public bool AddReference(ulong id, T1 reference1, T2 reference2)
        {

            // Binary insert
            int left = 0;
            int mid;
            int R = _list.Count;
            int last = R;

            while (left < R)
            {
                mid = left + ((R - left) / 2);
                if (_list[mid].ID < id)
                    left = mid + 1;
                else
                    R = mid;
            }
            // A pair already present is refused, and the existing references are kept.
            if (left < last && _list[left].ID == id)
                return false; // non-Unique value
            if (left >= last)  // Insert at ending or empty list
                _list.Add(new LongIDObjectReference<T1, T2>(id, reference1, reference2));
            else // Insert in middle
                _list.Insert(left, new LongIDObjectReference<T1, T2>(id, reference1, reference2));
            return true;
        }
        public LongIDObjectReference<T1, T2>? Find(int ID1, int ID2)
        {
            // Builds the key the same way as the int overload of AddReference, so lookups match
            // insertions.
            ulong ID = (ulong)(uint)ID1 << 32 | (uint)ID2;

            int left = 0;
            int mid;
            int R = _list.Count;
            int last = R;

            while (left < R)
            {
                mid = left + ((R - left) / 2);
                if (_list[mid].ID < ID)
                    left = mid + 1;
                else
                    R = mid;
            }
            if (left < last && _list[left].ID == ID)
                return _list[left];
            else
                return null;
        }

        public IEnumerator<LongIDObjectReference<T1, T2>> GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _list.GetEnumerator();
        }
        System.Collections.Generic.IEnumerator<LongIDObjectReference<T1, T2>> System.Collections.Generic.IEnumerable<LongIDObjectReference<T1, T2>>.GetEnumerator()
        {
            return _list.GetEnumerator();
        }
    }

    internal class ParentChildID
    {
        internal int Parent_ID { get; set; }
        internal int Child_ID { get; set; }
        public ParentChildID(int Parent_ID, int Child_ID)
        {
            this.Parent_ID = Parent_ID;
            this.Child_ID = Child_ID;
        }
    }
    /// <summary>
    /// Ties a primary integer ID to a sorted set of ID pairs and their references; the constructor
    /// stores the first pair, and Add returns false for a pair already held.
    /// </summary>
    public class SecondaryIDObjectReference<T1, T2> : IEnumerable<LongIDObjectReference<T1, T2>>
        where T1 : class, IID, IDSISerializer, new ()
        where T2 : class, new ()
    {
        public int ID { get; private set; }
        public LongSortedIDObjectReference<T1, T2> References { get; private set; }
        public SecondaryIDObjectReference(int id, int id1, int id2, T1 reference1, T2 reference2)
        {
            ID = id;
            References = new LongSortedIDObjectReference<T1, T2>();
            References.AddReference(id1, id2, reference1, reference2);
        }
        public bool Add(int id1, int id2, T1 reference1, T2 reference2)
        {
            return References.AddReference(id1, id2, reference1, reference2);
        }
        public IEnumerator<LongIDObjectReference<T1, T2>> GetEnumerator()
        {
            return References.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return References.GetEnumerator();
        }
        System.Collections.Generic.IEnumerator<LongIDObjectReference<T1, T2>> System.Collections.Generic.IEnumerable<LongIDObjectReference<T1, T2>>.GetEnumerator()
        {
            return References.GetEnumerator();
        }
    }
}
