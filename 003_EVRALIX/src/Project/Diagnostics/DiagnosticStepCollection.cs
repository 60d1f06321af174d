/*
 * Holds a list of AbstractStep objects kept in order either by step ID or by execution ID, and
 * also enumerates, sorts and serializes them. Setting CollectionType rebinds the public Add and
 * Find delegates to the insert and lookup pair for the chosen key, so both must work on a list
 * ordered by that same key. Add uses a binary search to place each step and skips a step whose key
 * is already present. Read loads DiagnosticStep objects, switches to ID ordering and sorts. Write
 * emits a version, a count and each step.
 */
using System.Collections;
using EVRALIX.Serialization;
using System.Diagnostics.CodeAnalysis;

namespace EVRALIX.Project.Diagnostics
{
    public class DiagnosticStepCollection : IDSISerializer, IEnumerable<AbstractStep>, IDisposable
    {
        private static readonly short FILEVER = 100;

        #region "Properties"
        /// <summary>
        /// The list wrapped by the class
        /// </summary>
        public List<AbstractStep> List { get; private set; } = new List<AbstractStep>();
        /// <summary>
        /// Selects which key Add, Find and Contains use; the list must already be ordered by that
        /// key for their binary searches to be correct.
        /// </summary>
        public enum StepCollectionType { IDSorted, ExecutionSorted }
        private StepCollectionType collectionType;
        public AddBy Add;
        public FindBy Find;
        public StepCollectionType CollectionType
        {
            // MemberNotNull tells the compiler that Add and Find are assigned once the setter
            // runs, so each constructor meets the non-null rule by setting CollectionType.
            get => collectionType; [MemberNotNull(nameof(Add), nameof(Find))]
            private set
            {
                collectionType = value;
                switch (value)
                {
                    case StepCollectionType.ExecutionSorted:
                        Add = new AddBy(AddByExecution);
                        Find = new FindBy(FindByExecutionID);
                        break;
                    // Any value other than ExecutionSorted, IDSorted included, binds the ID-based
                    // pair.
                    default:
                        Add = new AddBy(AddByID);
                        Find = new FindBy(FindByID);
                        break;
                }
            }
        }
        #endregion "Properties"
        #region "Constructors"
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Runs its body only when disposing is true, as it is from Dispose(); each step is
        /// disposed before the list is emptied.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (AbstractStep step in List)
                {
                    step.Dispose();
                }
                this.List.Clear();
            }
        }

        public DiagnosticStepCollection()
        {
            CollectionType = StepCollectionType.IDSorted;
        }
        public DiagnosticStepCollection(StepCollectionType collectionType)
        {
            CollectionType = collectionType;
        }
        public DiagnosticStepCollection(int capacity)
        {
            CollectionType = StepCollectionType.IDSorted;
            // Capacity is set while the list is still empty and only reserves space.
            List.Capacity = capacity;
        }
        public DiagnosticStepCollection(IEnumerable<AbstractStep> collection)
        {
            CollectionType = StepCollectionType.IDSorted;
            // Replaces the list with a new list of the given steps, in their given order.
            List = collection.ToList();
        }
        #endregion "Constructors"

        #region "Indexer"
        /// <summary>
        /// Accesses an element in the collection at the given index
        /// </summary>
        /// <param name="index">
        /// The index in the collection of the element, as an <see langword="int"/>
        /// </param>
        /// <returns>
        /// An <see cref="AbstractStep"/> object at the given index
        /// </returns>
        public AbstractStep this[int index]
        {
            get
            {
                return List[index];
            }
            // Replaces the element directly; no key or ordering check is made.
            set
            {
                List[index] = value;
            }
        }
        #endregion "Indexer"
        #region "Misc"
        public int Count => List.Count;
        #endregion "Misc"
        #region "Modifying Methods"
        public delegate void AddBy(AbstractStep step);

        /// <summary>
        /// Lower-bound binary search on ID. With IDs [2,5,9], adding 7 moves lo to 2 (5&lt;7, then
        /// 9 is not &lt;7), List[2] is 9, so 7 is inserted there giving [2,5,7,9]; adding 5 stops
        /// at lo=1 where the ID matches, and nothing is added.
        /// </summary>
        private void AddByID(AbstractStep step)
        {
            // Assumes collection is sorted
            int count = List.Count;
            if (count == 0)
            {
                List.Add(step); return;
            }
            int lo = 0;
            int mid;
            int ID = step.ID;
            //Already sorted
            int hi = count;
            while (lo < hi)
            {
                mid = lo + ((hi - lo) >> 1);
                // Bit shift: lo + (hi-lo)>>1 <=> lo + (hi-lo)/2
                if (List[mid].ID < ID)
                {
                    lo = mid + 1;
                }
                else { hi = mid; }
            }
            // lo is the first index whose ID is not below the new ID; an equal ID there means a
            // duplicate, which is dropped silently.
            if (lo < count && List[lo].ID == ID)
            {
                return;
            }

            List.Insert(lo, step); // lo = ~index of next element
        }

        /// <summary>
        /// Same search as AddByID but keyed on Execution.ID, so two steps sharing an execution ID
        /// cannot both be added.
        /// </summary>
        private void AddByExecution(AbstractStep step)
        {
            // Assumes collection is sorted
            int count = List.Count;
            if (count == 0)
            {
                List.Add(step); return;
            }
            int lo = 0;
            int mid;
            int ID = step.Execution.ID;
            //Already sorted
            int hi = count;
            while (lo < hi)
            {
                mid = lo + ((hi - lo) >> 1);
                // Bit shift: lo + (hi-lo)/2 <=> lo + (hi-lo)>>1
                if (List[mid].Execution.ID < ID)
                {
                    lo = mid + 1;
                }
                else { hi = mid; }
            }
            if (lo < count && List[lo].Execution.ID == ID)
            {
                return;
            }

            List.Insert(lo, step); // lo = ~index of next element
        }
        /// <summary>
        /// Appends each step at the end in the given order; unlike Add, no position search or
        /// duplicate check is made.
        /// </summary>
        public void AddRange(IEnumerable<DiagnosticStep> collection)
        {
            foreach (DiagnosticStep step in collection)
            {
                List.Add(step);
            }
        }
        public void AddRange(IEnumerable<ChildStep> collection)
        {
            foreach (ChildStep step in collection)
            {
                List.Add(step);
            }
        }
        /// <summary>
        /// Removes by List.Remove, not by key, so ordering is kept.
        /// </summary>
        public bool Remove(AbstractStep step)
        {
            return List.Remove(step);
        }
        public void Clear()
        {
            List.Clear();
        }
        #endregion "Modifying Methods"

        #region "File Accesors"
        /// <summary>
        /// The leading Int16 is the file version written by Write; it is read and discarded.
        /// </summary>
        public void Read(ProjectReader reader)
        {
            reader.ReadInt16();
            int steps = reader.ReadInt32();
            for (int i = 0; i < steps; i++)
            {
                DiagnosticStep? temp = reader.ReadObject<DiagnosticStep>();
                // Objects read as null are skipped, so List can end up shorter than the stored
                // count.
                if (temp != null)
                    List.Add(temp);
            }
            // Rebinds Add and Find to ID lookups, and the following sort makes their binary
            // searches valid for the loaded data.
            CollectionType = StepCollectionType.IDSorted;
            List.Sort(CompareByID);
        }

        private static int CompareByID(AbstractStep step1, AbstractStep step2) => step1.ID.CompareTo(step2.ID);
        public int Write(ProjectWriter writer)
        {
            // Layout is version (short), count (int), then each step, mirroring Read.
            writer.Write(FILEVER);
            int count = List.Count;
            writer.Write(count);
            // The header accounts for 6 bytes (2 + 4); each WriteObject return value is added on
            // top.
            int size = sizeof(short) + sizeof(int); //File Version + size
            for (int i = 0; i < count; i++)
            {
                size += writer.WriteObject(List[i] as DiagnosticStep);
            }
            return size;
        }

        #endregion "File Accesors"
        #region "Search Methods"
        public delegate AbstractStep FindBy(int ID);
        /// <summary>
        /// Returns the first step whose ID equals the given ID, found by the same lower-bound
        /// search as AddByID, or null when absent or the list is empty.
        /// </summary>
        public AbstractStep? FindByID(int ID)
        {
            int lo = 0, mid;
            int hi = List.Count, count = hi;
            while (lo < hi)
            {
                mid = lo + ((hi - lo) >> 1);  // Bit shift: lo + (hi-lo)>>1 <=> lo + (hi-lo)/2

                if (List[mid].ID < ID)
                {
                    lo = mid + 1;
                }
                else { hi = mid; }
            }
            if (lo < count && List[lo].ID == ID)
            {
                return List[lo];
            }
            else return null;
        }
        /// <summary>
        /// Same as FindByID but compares Execution.ID.
        /// </summary>
        public AbstractStep? FindByExecutionID(int ID)
        {
            int lo = 0, mid;
            int hi = List.Count, count = hi;
            while (lo < hi)
            {
                mid = lo + ((hi - lo) >> 1);  // Bit shift: lo + (hi-lo)/2 <=> lo + (hi-lo)>>1
                if (List[mid].Execution.ID < ID)
                {
                    lo = mid + 1;
                }
                else { hi = mid; }
            }
            if (lo < count && List[lo].Execution.ID == ID)
            {
                return List[lo];
            }
            else return null;
        }

        public bool Contains(AbstractStep step)
        {
            // Picks the key matching the current ordering, since Find is bound to that key.
            return Find(collectionType == StepCollectionType.ExecutionSorted ? step.Execution.ID : step.ID) is not null;
        }
        public bool Contains(int ID)
        {
            // The ID is read as whichever key the current CollectionType uses.
            return Find(ID) is not null;
        }
        public IEnumerator<AbstractStep> GetEnumerator()
        {
            return List.GetEnumerator();
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return List.GetEnumerator();
        }
        #endregion "Search Methods"
        #region "Operation Methods"

        /// <summary>
        /// Runs the action on each step in list order.
        /// </summary>
        public void ForEach(Action<AbstractStep> action)
        {
            foreach (AbstractStep step in List)
            {
                action(step);
            }
        }
        #endregion "Operation Methods"

        #region "Sorting Methods"
        private static int CompareByExecutionID(AbstractStep step1, AbstractStep step2) => step1.Execution.ID.CompareTo(step2.Execution.ID);
        /// <summary>
        /// Sorts by ID without changing CollectionType, so Add and Find stay bound to the key
        /// chosen earlier.
        /// </summary>
        public void Sort()
        {
            List.Sort(CompareByID);
        }
        /// <summary>
        /// Sorts by Execution.ID; CollectionType and the bound delegates are left as they are.
        /// </summary>
        public void SortByExecution()
        {
            List.Sort(CompareByExecutionID);
        }
        /// <summary>
        /// Custom orderings can break the order that Add and Find rely on.
        /// </summary>
        public void Sort(Comparison<AbstractStep> comparison)
        {
            List.Sort(comparison);
        }
        public void Sort(IComparer<AbstractStep> comparer)
        {
            List.Sort(comparer);
        }
        #endregion "Sorting Methods"

        #region "Conversion methods"
        /// <summary>
        /// Keeps only steps whose runtime type is DiagnosticStep, in list order.
        /// </summary>
        public List<DiagnosticStep> ToDiagnosticStepList()
        {
            List<DiagnosticStep> list = new List<DiagnosticStep>();
            foreach (var step in List)
            {
                if (step is DiagnosticStep diagStep)
                {
                    list.Add(diagStep);
                }
            }
            return list;
        }
        /// <summary>
        /// Keeps only steps whose runtime type is ChildStep, in list order.
        /// </summary>
        public List<ChildStep> ToChildStepList()
        {
            List<ChildStep> list = new List<ChildStep>();
            foreach (var step in List)
            {
                if (step is ChildStep childStep)
                {
                    list.Add(childStep);
                }
            }
            return list;
        }
        #endregion "Conversion methods"
    }
}
