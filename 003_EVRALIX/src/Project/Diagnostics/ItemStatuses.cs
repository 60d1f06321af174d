/*
 * Collects the diagnostic status of design items as sorted lists of item ids (good, partially
 * good, primary and secondary suspects, isolated, isolated within), plus the aspects of suspected
 * items. FillLists walks from a given step back through its prior steps, feeding each step's
 * ItemStatusData to AdjustLists, where the first status seen for an id wins. It then adds the
 * aspects of every repair item in the suspected failures. AddStatuses merges other instances into
 * this one, and UpdateValues replaces the contents with those of another instance.
 * StatusCalculated guards FillLists, and ClearLists resets it, so CalculateItemStatuses clears
 * before filling to force a fresh calculation.
 */
using EVRALIX.Project.Design;
using EVRALIX.Project.Tests;

namespace EVRALIX.Project.Diagnostics
{
    public class ItemStatuses : System.IDisposable
    {
        public event Events.ItemStatusCalculatedHandler ItemStatusCalculated;

        protected virtual void OnItemStatusCalculated(System.EventArgs e)
        {
            ItemStatusCalculated?.Invoke(this, e);
        }

        /// <summary>
        /// The step last passed to FillLists while StatusCalculated was false; it is stored even
        /// when that step is null.
        /// </summary>
        public AbstractStep CalculatedStep { get; private set; }

        public EVRALIX.Collections.SortedIntList Good { get; private set; } = new EVRALIX.Collections.SortedIntList();

        public EVRALIX.Collections.SortedIntList PartiallyGood { get; private set; } = new EVRALIX.Collections.SortedIntList();

        public EVRALIX.Collections.SortedIntList PrimarySuspect { get; private set; } = new EVRALIX.Collections.SortedIntList();

        public EVRALIX.Collections.SortedIntList SecondarySuspect { get; private set; } = new EVRALIX.Collections.SortedIntList();

        public EVRALIX.Collections.SortedIntList Isolated { get; private set; } = new EVRALIX.Collections.SortedIntList();

        public EVRALIX.Collections.SortedIntList IsolatedWithin { get; private set; } = new EVRALIX.Collections.SortedIntList();

        /// <summary>
        /// Every item id that has received any status, kept sorted; AdjustLists checks it so an id
        /// is only classified once, and FindInStatusSetList searches it.
        /// </summary>
        public EVRALIX.Collections.SortedIntList StatusSet { get; private set; } = new EVRALIX.Collections.SortedIntList();

        public ItemAspectCollection SuspectedAspects { get; private set; } = new ItemAspectCollection();

        /// <summary>
        /// Union of PrimarySuspect, Isolated and IsolatedWithin ids as filled by AdjustLists;
        /// SecondarySuspect ids are not included.
        /// </summary>
        public EVRALIX.Collections.SortedIntList Suspects { get; private set; } = new EVRALIX.Collections.SortedIntList();

        /// <summary>
        /// Set true by FillLists only after walking a non-null step, and reset by ClearLists; while
        /// true, FillLists does nothing and raises no event.
        /// </summary>
        public bool StatusCalculated { get; set; }

        public ItemStatuses()
            : base()
        {
        }
        /// <summary>
        /// clear out the item status lists, but retain the lists
        /// </summary>
        public void ClearLists()
        {
            Good.Clear();
            PartiallyGood.Clear();
            PrimarySuspect.Clear();
            SecondarySuspect.Clear();
            Isolated.Clear();
            IsolatedWithin.Clear();
            SuspectedAspects.Clear(false);
            StatusSet.Clear();
            Suspects.Clear();
            StatusCalculated = false;
        }
        /// <summary>
        /// Add a single set of statuses into the current lists.
        /// </summary>
        /// <param name="status">An ItemStatuses that contains the statuses to add</param>
        public void AddStatuses(ItemStatuses status)
        {
            // Wraps the single instance so the list overload does the merge; that overload raises
            // ItemStatusCalculated, and the call below raises it a second time.
            List<ItemStatuses> tmp = new List<ItemStatuses>(1) { status };

            AddStatuses(tmp);
            OnItemStatusCalculated(new System.EventArgs());
        }
        /// <summary>
        /// Add the specified statuses into the current lists.
        /// </summary>
        /// <param name="statuses"></param>
        public void AddStatuses(List<ItemStatuses> statuses)
        {
            foreach (ItemStatuses act in statuses)
            {
                // Nothing here consults StatusSet, so an id can be merged into a list even if
                // another list already holds it.
                Good.AddSortedList(act.Good);
                PartiallyGood.AddSortedList(act.PartiallyGood);
                PrimarySuspect.AddSortedList(act.PrimarySuspect);
                SecondarySuspect.AddSortedList(act.SecondarySuspect);
                this.Isolated.AddSortedList(act.Isolated);
                IsolatedWithin.AddSortedList(act.IsolatedWithin);
                foreach (ItemAspect asp in act.SuspectedAspects)
                {
                    SuspectedAspects.Add(asp);
                }
                StatusSet.AddSortedList(act.StatusSet);
                Suspects.AddSortedList(act.Suspects);
            }
            OnItemStatusCalculated(new System.EventArgs());
        }

        /// <summary>
        /// calculate statuses for all steps already done for this test
        /// </summary>
        /// <param name="step"></param>
        /// <param name="failures"></param>
        /// <param name="design"></param>
        public void CalculateItemStatuses(AbstractStep step, SuspectedFailures failures, ProjectData design)
        {
            // ClearLists sets StatusCalculated to false, which is what lets FillLists run even
            // after an earlier calculation.
            ClearLists();
            FillLists(step, failures, design);
        }
        /// <summary>
        /// populate the Item Status list when going to a series of steps.
        /// </summary>
        public void FillLists(AbstractStep step, SuspectedFailures failures, ProjectData design)
        {
            if (!StatusCalculated)
            {
                // Recorded before the null check, so a null step still replaces the previous
                // CalculatedStep.
                this.CalculatedStep = step;

                ClearLists();
                if (step != null)
                {
                    //starting from the current step up the tree, adjust the statuses
                    DiagnosticStep diagnosticStep = step as DiagnosticStep;
                    if (diagnosticStep == null)
                    {
                        ChildStep child = step as ChildStep;

                        // A step that is not a DiagnosticStep is treated as a ChildStep, and the
                        // walk starts from its parent.
                        diagnosticStep = child.Parent;
                    }
                    // Walks from the nearest step toward the first one; because AdjustLists keeps
                    // the first status per id, the latest step's judgement of an item wins over
                    // earlier ones.
                    while (diagnosticStep != null && diagnosticStep.PriorStep != null)
                    {
                        AdjustLists(diagnosticStep.ItemStatusData);

                        // When the walk began at a child step, it stops at the first detection
                        // test reached after applying that test's data; setting null also skips
                        // the final adjustment below.
                        if (diagnosticStep.IsDetectionTest && step is not DiagnosticStep)
                        {
                            diagnosticStep = null;
                        }
                        else
                        {
                            diagnosticStep = diagnosticStep.PriorStep as DiagnosticStep;
                        }
                    }
                    // The loop stops before processing a step with no prior step, so the first
                    // step of the chain is applied here.
                    if (diagnosticStep != null)
                    {
                        AdjustLists(diagnosticStep.ItemStatusData);
                    }
                    this.StatusCalculated = true;
                }

                // Runs whether or not a step was given, adding the aspects of each repair item
                // found in the design; ids not found are skipped.
                foreach (RootFailure rootFail in failures.RepairItems)
                {
                    Item indenture = design.Items.Find(rootFail.SuspectID);
                    if (indenture != null)
                    {
                        foreach (ItemAspect aspect in indenture.Aspects)
                        {
                            SuspectedAspects.Add(aspect);
                        }
                        // With exactly one object, only the item's own aspects are added.
                        if (indenture.Objects.Count > 1) // since tree item also contain itemobjects, we need to check for that
                        {
                            foreach (ItemObject itemObject in indenture.Objects)
                            {
                                foreach (ItemAspect aspect in itemObject.Aspects)
                                {
                                    SuspectedAspects.Add(aspect);
                                }
                            }
                        }
                    }
                }

                OnItemStatusCalculated(new System.EventArgs());
            }
        }

        /// <summary>
        /// First status wins. StatusSet.Add fails for an id already seen, so later data cannot
        /// change it. An id whose status has no case below, such as Unknown, is still
        /// recorded in StatusSet and kept out of every list.
        /// </summary>
        public void AdjustLists(ItemStatusData data)
        {
            if (data != null)
            {
                int cnt = data.ItemStatuses.Count;

                for (int index = 0; index < cnt; index++)
                {
                    // Example: if a later step marks item 5 Good and an earlier one marks it
                    // PrimarySuspect, the later data arrives first, 5 goes into Good and
                    // StatusSet, and the suspect entry is then ignored.
                    int id = data.ItemStatuses[index].Item_ID;
                    if (!this.StatusSet.Contains(id))
                    {
                        this.StatusSet.Add(id);
                        // Only the three isolating or primary statuses also go into Suspects.
                        switch (data.ItemStatuses[index].Status)
                        {
                            case Status.Good:
                                {
                                    this.Good.Add(id);
                                }
                                break;
                            case Status.PartiallyGood:
                                {
                                    this.PartiallyGood.Add(id);
                                }
                                break;
                            case Status.PrimarySuspect:
                                {
                                    this.PrimarySuspect.Add(id);
                                    this.Suspects.Add(id);
                                }
                                break;
                            case Status.SecondarySuspect:
                                {
                                    this.SecondarySuspect.Add(id);
                                }
                                break;
                            case Status.Isolated:
                                {
                                    this.Isolated.Add(id);
                                    this.Suspects.Add(id);
                                }
                                break;
                            case Status.IsolatedWithin:
                                {
                                    this.IsolatedWithin.Add(id);
                                    this.Suspects.Add(id);
                                }
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Lower-bound binary search, which relies on StatusSet being sorted ascending; an empty
        /// list returns false at once.
        /// </summary>
        public bool FindInStatusSetList(int ID)
        {
            // binary search
            int first = 0;
            int last = this.StatusSet.Count;
            while (first < last)
            {
                int mid = first + (last - first) / 2;

                // Example with StatusSet [3, 7, 9] and ID 8: mid 1 holds 7, so first becomes 2;
                // mid 2 holds 9, so last becomes 2; the loop ends and 9 differs from 8, giving
                // false.
                if (this.StatusSet[mid] < ID)
                {
                    first = mid + 1;
                }
                else
                {
                    last = mid;
                }
            }

            // first can equal Count when ID is larger than every entry, so the bounds check must
            // come before the index.
            return (first < this.StatusSet.Count && this.StatusSet[first] == ID);
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Detaches every ItemStatusCalculated handler so this instance no longer keeps subscribers
        /// reachable through the event.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Remove all handlers attached to the event
                if (ItemStatusCalculated != null)
                {
                    foreach (Events.ItemStatusCalculatedHandler de in ItemStatusCalculated.GetInvocationList().Cast<Events.ItemStatusCalculatedHandler>())
                    {
                        ItemStatusCalculated -= de;
                    }
                }
            }
        }
        #endregion
        /// <summary>
        /// Replaces all lists and StatusCalculated with the values of another instance without
        /// raising ItemStatusCalculated; CalculatedStep is left unchanged.
        /// </summary>
        internal void UpdateValues(ItemStatuses statuses)
        {
            ClearLists();

            this.Good.AddNonSorted(statuses.Good);
            this.PartiallyGood.AddNonSorted(statuses.PartiallyGood);
            this.PrimarySuspect.AddNonSorted(statuses.PrimarySuspect);
            this.SecondarySuspect.AddNonSorted(statuses.SecondarySuspect);
            this.Isolated.AddNonSorted(statuses.Isolated);
            this.IsolatedWithin.AddNonSorted(statuses.IsolatedWithin);
            this.StatusSet.AddNonSorted(statuses.StatusSet);
            this.SuspectedAspects.NonSortedAddRange(statuses.SuspectedAspects);
            this.StatusCalculated = statuses.StatusCalculated;
            this.Suspects.AddNonSorted(statuses.Suspects);
        }
    }
}
