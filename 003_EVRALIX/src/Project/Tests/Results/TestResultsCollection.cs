/*
 * Keeps every set of test results for one project design, decides which sets are currently
 * applied, and merges those into CompiledResults for display. Sets enter through AddTestResults,
 * SetFaultCodes or the Current… getters. Those getters create and add a set when none is applied
 * and a design is attached. Each set added through AddTestResults is watched through
 * IsAppliedChanged, so toggling it triggers a recompile. CompileCurrentResults rebuilds
 * CompiledResults from scratch by walking the applied sets in list order, and most mutating
 * methods call it before raising CollectionChanged. SetTestResultForReasoner moves a single test
 * result between sets by source, and Read and Write persist the UUT header and the list in binary
 * form.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Dynamic;
using System.Linq;
using EVRALIX.Serialization;
using EVRALIX.Xml;

namespace EVRALIX.Project.Tests.Results
{
    public class TestResultsCollection : IDisposable, IEnumerable<TestResults>, IDSISerializer
    {
        /// <summary>
        /// Written as a two-byte short ahead of the UUT data, which is why Write adds 2 to the size
        /// it reports; Read consumes it without branching on it.
        /// </summary>
        private static readonly short FILEVER = 100;

        /// <summary>
        /// Raised at the end of every CompileCurrentResults run, that is, whenever CompiledResults
        /// has been rebuilt.
        /// </summary>
        public event EventHandler CollectedResultsChanged;

        protected void OnCollectedResultsChanged(EventArgs e)
        {
            CollectedResultsChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Raised after sets are added or removed through AddTestResults, RemoveTestResults or
        /// ClearAllResults; the direct list changes inside SetFaultCodes do not raise it.
        /// </summary>
        public event EventHandler CollectionChanged;

        protected void OnCollectionChanged(EventArgs e)
        {
            CollectionChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Raised when a guided set is added, when AddTestResults drops guided sets for a
        /// non-guided addition, and when SetFaultCodes creates a fresh session set.
        /// </summary>
        public event EventHandler GuidedResultsChanged;

        protected void OnGuidedResultsChanged(EventArgs e)
        {
            GuidedResultsChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Needed by AddTestResults and the Current… getters; while it is null those add nothing,
        /// and the getters only return sets that already exist.
        /// </summary>
        private ProjectData _design;

        public ProjectData Design
        {
            get => _design;
            // Only acts on a real change. Attaching a design copies its model and model version
            // into the UUT header and resets Unit_ID to "N/A"; setting null leaves the header
            // untouched.
            set
            {
                if (_design != value)
                {
                    _design = value;

                    if (UUT == null) UUT = new TestResultsUUT();
                    if (_design != null)
                    {
                        UUT.Model_ID = _design.Model;
                        UUT.Version = _design.ModelVersion;
                        UUT.Unit_ID = "N/A";
                    }
                }
            }
        }

        /// <summary>
        /// Has a side effect on read: when no applied guided set exists and a design is attached, a
        /// new session set is built from the UUT header and added without compiling. Later reads
        /// find that set only if it reports IsApplied.
        /// </summary>
        public TestResults CurrentGuidedResults
        {
            get
            {
                TestResults results = GetCurrentResultsOfType(ResultBy.Guided);
                if (_design != null)
                {
                    if (results == null)
                    {
                        results = TestResults.CreateSessionResults(UUT.Model_ID, UUT.Version, UUT.Unit_ID, _design);
                        if (results != null) AddTestResults(results, false);
                    }
                }

                return results;
            }
        }

        /// <summary>
        /// Same create-on-demand pattern as CurrentGuidedResults, but for fault codes; a null set
        /// from the factory is passed on, and AddTestResults ignores it.
        /// </summary>
        public TestResults CurrentFaultCodes
        {
            get
            {
                TestResults results = GetCurrentResultsOfType(ResultBy.FaultCodes);
                if (_design != null)
                {
                    if (results == null)
                    {
                        results = TestResults.CreateFaultCodeResults(UUT.Model_ID, UUT.Version, UUT.Unit_ID, _design);
                        AddTestResults(results, false);
                    }
                }
                return results;
            }
        }

        /// <summary>
        /// Builds a fresh, unattached TestResults on each read: the applied guided results followed
        /// by the applied fault-code results. Unlike the other getters it never creates or adds
        /// sets, and with neither present it returns an empty set rather than null.
        /// </summary>
        public TestResults CurrentTroubleshootingResults
        {
            get
            {
                TestResults results = new TestResults();
                TestResults resultsGuided = GetCurrentResultsOfType(ResultBy.Guided);

                if (resultsGuided != null)
                    foreach (TestResult result in resultsGuided)
                        results.AddTestResult(result);


                TestResults resultsFaultCodes = GetCurrentResultsOfType(ResultBy.FaultCodes);
                if (resultsFaultCodes != null)
                    foreach (var result in resultsFaultCodes)
                        results.AddTestResult(result);

                return results;
            }
        }

        /// <summary>
        /// Create-on-demand for manual-entry results, following the same rules as
        /// CurrentGuidedResults.
        /// </summary>
        public TestResults CurrentManualEntryResults
        {
            get
            {
                TestResults results = GetCurrentResultsOfType(ResultBy.ManualEntry);
                if (_design != null)
                {
                    if (results == null)
                    {
                        results = TestResults.CreateManualResults(UUT.Model_ID, UUT.Version, UUT.Unit_ID, _design);
                        AddTestResults(results, false);
                    }
                }

                return results;
            }
        }

        /// <summary>
        /// Returns the applied set of the given source with the earliest PostedOn, or null when
        /// none is applied. Example: applied guided sets posted at t1 &lt; t2 sort to [t1, t2], and
        /// the t1 set is returned; unapplied sets are never candidates. With equal PostedOn values,
        /// List.Sort does not guarantee which one comes first.
        /// </summary>
        public TestResults GetCurrentResultsOfType(ResultBy resultBy)
        {
            List<TestResults> matches = new List<TestResults>();
            
            foreach (TestResults resultSets in AllResults)
            {
                if (resultSets.ResultBy == resultBy && resultSets.IsApplied) matches.Add(resultSets);
            }

            if (matches.Count > 0)
            {
                if (matches.Count > 1)
                {
                    matches.Sort((r1, r2) =>
                    {
                        return r1.PostedOn.CompareTo(r2.PostedOn);
                    });
                }

                return matches[0];
            }

            return null;
        }

        /// <summary>
        /// Header describing the unit under test; it is kept in step with Design and written before
        /// the results list.
        /// </summary>
        public TestResultsUUT UUT { get; private set; } = new TestResultsUUT();

        /// <summary>
        /// Merged view of all applied sets, rebuilt in place by CompileCurrentResults; the instance
        /// is never replaced here, so holders of the reference see each rebuild.
        /// </summary>
        public TestResults CompiledResults { get; private set; } = new TestResults();

        /// <summary>
        /// List of prior series of Results that were set aside when the collection was cleared.
        /// </summary>
        public List<List<TestResults>> HistoryResults { get; private set; } = new List<List<TestResults>>();

        /// <summary>
        /// List of all of the series of Results for this collection.
        /// </summary>
        private List<TestResults> AllResults { get; set; } = new List<TestResults>();

        /// <summary>
        /// Empty constructor.
        /// </summary>
        public TestResultsCollection()
        {
        }

        /// <summary>
        /// Constructor with design.
        /// </summary>
        public TestResultsCollection(ProjectData design)
        {
            // Goes through the Design setter so the UUT header is filled from the design.
            Design = design;
        }

        /// <summary>
        /// Important for the class is Disposable as it holds onto all of the test results
        /// that have been applied to it.
        /// </summary>
        public void Dispose()
        {
            // Strips subscribers, disposes every held set and detaches the design; the finalizer
            // path does none of this.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Class Destructor.
        /// </summary>
        ~TestResultsCollection()
        {
            Dispose(false);
        }

        /// <summary>
        /// Supporting function for securely Disposing class.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Listeners are removed first, so the CollectionChanged and CollectedResultsChanged
            // events raised by ClearAllResults reach no one during teardown.
            if (disposing)
            {
                if (CollectedResultsChanged != null)
                {
                    foreach (var invocation in CollectedResultsChanged.GetInvocationList().Cast<EventHandler>())
                    {
                        CollectedResultsChanged -= invocation;
                    }
                }
                if (CollectionChanged != null)
                {
                    foreach (var invocation in CollectionChanged.GetInvocationList().Cast<EventHandler>())
                    {
                        CollectionChanged -= invocation;
                    }
                }
                if (GuidedResultsChanged != null)
                {
                    foreach (var invocation in GuidedResultsChanged.GetInvocationList().Cast<EventHandler>())
                    {
                        GuidedResultsChanged -= invocation;
                    }
                }

                ClearAllResults();
                Design = null; // important to clear this to break circular storage
            }
        }

        /// <summary>
        /// Find the test result for the specified test within the Results as a whole.
        /// </summary>
        public TestResult FindCompiledTestResultByTest(Test test)
        {
            // Looks up by test ID only, so any Test with a matching ID finds the entry; test must
            // not be null.
            return CompiledResults.FindTestResultByTestID(test.ID);
        }

        /// <summary>
        /// Sort the results.
        /// </summary>
        public void SortCompiledResults()
        {
            // Orders CompiledResults using the current design; a rebuild adds entries in encounter
            // order, so sorting has to be repeated after each compile.
            CompiledResults.SortByMatchType(Design);
        }

        /// <summary>
        /// Goes through the active Results objects and sets their global values.
        /// Global values are used for display.
        /// </summary>
        public void CompileCurrentResults()
        {
            // Full rebuild, not incremental: everything is cleared, then applied sets are walked
            // in list order, so a later set's result for a test is applied on top of an earlier
            // one. PostedOn ends as the latest of the sets' PostedOn values and the results'
            // EndDateTime values.
            CompiledResults.Clear();
            foreach (TestResults testResults in AllResults)
            {
                if (testResults.IsApplied)
                {
                    if (CompiledResults.PostedOn < testResults.PostedOn)
                        CompiledResults.PostedOn = testResults.PostedOn;

                    foreach (TestResult testResult in testResults)
                    {
                        // Results without a Test cannot be keyed by test ID and are left out of
                        // the compiled view.
                        if (testResult.Test != null)
                        {
                            // Example: two applied sets each hold a result for test 7. The first
                            // is added as a clone, and the second is merged into that clone via
                            // ApplyResult, so compiled entries are separate objects from the set
                            // members.
                            TestResult globalResult = FindCompiledTestResultByTest(testResult.Test);
                            if (globalResult != null)
                            {
                                globalResult.ApplyResult(testResult);
                                if (CompiledResults.PostedOn < globalResult.EndDateTime)
                                    CompiledResults.PostedOn = globalResult.EndDateTime;
                            }
                            else
                            {
                                // Since we're managing it by test number, there might not be an
                                // initial CompiledResults entry.
                                CompiledResults.AddTestResult(testResult.Clone());
                                if (CompiledResults.PostedOn < testResult.EndDateTime)
                                    CompiledResults.PostedOn = testResult.EndDateTime;
                            }
                        }
                    }
                }
            }
            // Raised even when nothing changed, so listeners refresh after every call.
            OnCollectedResultsChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Remove results from the list of active Results.
        /// </summary>
        public void ClearResultsForTest(Test test)
        {
            // Removes at most one matching result per set, and neither recompiles nor raises
            // events; callers need CompileCurrentResults to refresh the compiled view.
            if (test == null) return;
            foreach (TestResults results in AllResults)
            {
                TestResult result = results.FindMatchingResultByTest(test);
                if (result != null) results.Remove(result);
            } 
        }

        /// <summary>
        /// Remove results from the list of active Results by test number.
        /// </summary>
        public void ClearResultsForTestID(int ID)
        {
            // Same as ClearResultsForTest but matched by test ID, and likewise without a
            // recompile.
            foreach (TestResults results in AllResults)
            {
                TestResult result = results.FindTestResultByTestID(ID);
                if (result != null) results.Remove(result);
            }
        }

        /// <summary>
        /// List indexer.
        /// </summary>
        public TestResults this[int index]
        {
            // Direct access to the list; assigning here skips the IsAppliedChanged subscription,
            // sorting and compile that AddTestResults performs.
            get => AllResults[index];
            set => AllResults[index] = value;
        }

        /// <summary>
        /// Count property.
        /// </summary>
        public int Count => AllResults.Count;

        /// <summary>
        /// Set Fault codes to the Results collection.
        /// </summary>
        public void SetFaultCodes(Workbench.Session.WorkbenchSession session, FaultCodes faultCodes, bool clearPrior)
        {
            // Records whether the set list or the fault codes changed, so compilation runs once at
            // the end.
            bool compile = false;

            if (clearPrior)
            {
                // Archives a copy of the current list in HistoryResults, then detaches the handler
                // so archived sets no longer trigger recompiles.
                HistoryResults.Add(new List<TestResults>(AllResults));
                foreach (TestResults r in AllResults) r.IsAppliedChanged -= Results_IsAppliedChanged;
                AllResults.Clear();
                compile = true;
            }

            // we will store existing results of this type, since merging is supported on these
            FaultCodes results = CurrentFaultCodes as FaultCodes;
            // Reading CurrentFaultCodes may itself create and add a fault-code set when none is
            // applied and a design is attached. If no applied FaultCodes instance comes back, the
            // incoming set is added whole. If a different one comes back, the incoming codes are
            // appended into it, so codes accumulate across calls.
            if (results == null || !results.IsApplied)
            {
                AllResults.Add(faultCodes);
                compile = true;
            }
            else if (results != faultCodes)
            {
                foreach (var r in faultCodes) results.Results.Add(r);
                compile = true;
            }

            // add a new, empty Results set, also necessary for merging Guided Results
            if (clearPrior)
            {
                // A fresh session set for guided results is created only after a clear, only for
                // non-empty fault codes, and only with an attached design. It uses the session's
                // model, version and unit ID rather than the UUT header.
                if (!faultCodes.IsEmpty && _design != null)
                {
                    TestResults sessionResults = TestResults.CreateSessionResults(session.Model, session.ModelVersion,
                        session.UUT.UnitID, _design);
                    AllResults.Add(sessionResults);
                    OnGuidedResultsChanged(EventArgs.Empty);
                }


                // Runs only after a clear; it attaches the handler to every set now in the list,
                // including those added directly above.
                foreach (TestResults r in AllResults) r.IsAppliedChanged += Results_IsAppliedChanged;
            }

            if (compile)
            {
                CompileCurrentResults();
            }
        }

        /// <summary>
        /// Add a TestResults to the collection. Results are sorted by matchtype and calculated
        /// before being added.
        /// </summary>
        public void AddTestResults(TestResults results, bool compileResults)
        {
            // Convenience form: keeps existing guided and manual sets and allows the multi-result
            // prompt.
            AddTestResults(results, false, false, compileResults, true);
        }

        /// <summary>
        /// Add a TestResults to the collection. Results are sorted by matchtype and calculated
        /// before being added.
        /// </summary>
        public void AddTestResults(TestResults results, bool clearGuidedResults, bool clearManualResults, bool compileResults, bool isNullable)
        {
            // Ignores null sets, and does nothing at all, not even subscribing, while no design is
            // attached.
            if (results == null) return;
            if (_design == null) return;

            results.SortByMatchType(_design);

            // Subscribed before the set is added, so toggling IsApplied recompiles through
            // Results_IsAppliedChanged.
            results.IsAppliedChanged += Results_IsAppliedChanged;

            int multiResultCount = 0;
            
            // Walks the list backwards so RemoveAt does not shift entries not yet visited. An
            // import set whose Reference equals the incoming set's Reference is replaced, and
            // import sets with other references are counted. Example: the list [import A, import
            // B, guided] plus an incoming import A with clearGuidedResults true removes the guided
            // set and import A, counts B, and leaves multiResultCount at 1.
            int index = AllResults.Count;
            while (--index >= 0)
            {
                TestResults testResults = AllResults[index];

                if (testResults.ResultBy == ResultBy.Import && testResults.Reference != null)
                {
                    if (testResults.Reference == results.Reference)
                    {
                        AllResults.RemoveAt(index);
                    }
                    else
                    {
                        multiResultCount += 1;
                    }
                }
                else if ((clearGuidedResults && testResults.ResultBy == ResultBy.Guided) ||
                         (clearGuidedResults && testResults.ResultBy == ResultBy.Guided))
                {
                    AllResults.RemoveAt(index);
                    // Listeners are told here only when the replacement is not guided; a guided
                    // replacement raises the event once after it is added.
                    if (results.ResultBy != ResultBy.Guided) OnGuidedResultsChanged(EventArgs.Empty);
                }
                else if ((clearManualResults && testResults.ResultBy == ResultBy.ManualEntry) ||
                         (clearManualResults && testResults.ResultBy == ResultBy.ManualEntry))
                {
                    AllResults.RemoveAt(index);
                }
            }

            // The prompt runs only when other referenced import sets remain and the caller allows
            // it; it receives this collection and the incoming set before that set is added.
            if (multiResultCount > 0 & isNullable)
            {
                INullableMultiResults multiResults = new INullableMultiResults();
                multiResults.ShowMultiResultForm(this, results);
                multiResults.Dispose();
            }

            // Appended last, so it follows every earlier set and wins when CompileCurrentResults
            // applies results in list order.
            AllResults.Add(results);

            if (results.ResultBy == ResultBy.Guided) OnGuidedResultsChanged(EventArgs.Empty);

            if (compileResults)
            {
                CompileCurrentResults();
            }

            OnCollectionChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Re-entrancy guard: it is set while this handler switches other sets off, so any
        /// IsAppliedChanged raised by those changes returns at once instead of recompiling each
        /// time.
        /// </summary>
        bool updatingIsApplied = false;

        /// <summary>
        /// When a guided set becomes applied, every other applied set whose ResultBy.IsGuided()
        /// holds is switched off, leaving one active guided set. Any applied-state change then
        /// triggers a full recompile.
        /// </summary>
        private void Results_IsAppliedChanged(object sender, EventArgs e)
        {
            if (updatingIsApplied) return;
            TestResults resultsChanged = sender as TestResults;
            if (resultsChanged == null) return;
            if (resultsChanged.IsApplied && resultsChanged.ResultBy == ResultBy.Guided)
            {
                // disable all previous guided results since these are overlying interpretations
                foreach (TestResults r in AllResults)
                {
                    if (r.IsApplied && r.ResultBy.IsGuided() && r != resultsChanged)
                    {
                        updatingIsApplied = true;
                        r.IsApplied = false;
                        updatingIsApplied = false;
                    }
                }
            }
            CompileCurrentResults();
        }

        /// <summary>
        /// Remove the specified TestResults from the list of active Results.
        /// </summary>
        public void RemoveTestResults(TestResults results)
        {
            // The handler is detached before the membership check, so even a set that is not in
            // this collection stops being watched.
            if (results == null) return;

            results.IsAppliedChanged -= Results_IsAppliedChanged;

            if (!AllResults.Contains(results)) return;

            AllResults.Remove(results);

            // Recompiles and notifies only when a set was actually removed.
            CompileCurrentResults();

            OnCollectionChanged(EventArgs.Empty);
        }

        public void RemoveTestResults(List<TestResults> resultsList)
        {
            // Null or empty lists return early without recompiling; otherwise one recompile and
            // one event cover the whole batch, even if none of the sets were members.
            if (resultsList == null || resultsList.Count == 0) 
                return;

            foreach (var results in resultsList)
            {
                results.IsAppliedChanged -= Results_IsAppliedChanged;

                if (AllResults.Contains(results))
                    AllResults.Remove(results);
            }

            CompileCurrentResults();
            OnCollectionChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Clear all active Results.
        /// </summary>
        public void ClearAllResults()
        {
            // Removes backwards; each set is detached from the handler and disposed, so callers
            // must not keep using those sets afterwards. The compile that follows leaves
            // CompiledResults empty of entries.
            int index = AllResults.Count;
            while (--index >= 0)
            {
                TestResults results = AllResults[index];

                results.IsAppliedChanged -= Results_IsAppliedChanged;
                AllResults.RemoveAt(index);
                results.Dispose();
            }

            CompileCurrentResults();
            OnCollectionChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Implement IEnumerable explicitly for private to protected Results list.
        /// </summary>
        public IEnumerator<TestResults> GetEnumerator()
        {
            // All three enumerators return the live list's enumerator, so adding or removing sets
            // during a foreach over this collection throws InvalidOperationException.
            return AllResults.GetEnumerator();
        }

        /// <summary>
        /// Non generic version.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return AllResults.GetEnumerator();
        }

        /// <summary>
        /// Generic version.
        /// </summary>
        IEnumerator<TestResults> IEnumerable<TestResults>.GetEnumerator()
        {
            return AllResults.GetEnumerator();
        }

        /// <summary>
        /// Read in the binary results for this collection.
        /// </summary>
        public void Read(ProjectReader reader)
        {
            // Mirrors Write: the version short, then the UUT fields read into the existing header
            // object, then the results list filled into AllResults. Sets read here get no
            // IsAppliedChanged subscription, and the compile at the end builds CompiledResults
            // from them.
            short filever = reader.ReadInt16();

            reader.ReadClassData(UUT);
            reader.ReadList(AllResults);

            CompileCurrentResults();
        }

        /// <summary>
        /// Write the binary results for this collection.
        /// </summary>
        public int Write(ProjectWriter writer)
        {
            // Order must match Read: version, UUT object, results list. The 2 added to the size is
            // the short version number, which is not counted through WriteObject or WriteList.
            writer.Write(FILEVER);
            int size = writer.WriteObject(UUT);
            size += writer.WriteList(AllResults);
            return 2 + size;
        }

        /// <summary>
        /// Among sets whose Reference name equals name (case-sensitive string Equals), returns the
        /// one with the latest PostedOn. On ties the first in list order is kept, and null is
        /// returned when none match.
        /// </summary>
        public TestResults FindResultsByReferenceName(string name)
        {
            TestResults results = null;
            foreach (TestResults testResults in AllResults)
            {
                if (testResults.Reference != null && testResults.Reference.Name.Equals(name))
                {
                    if (results == null || results.PostedOn < testResults.PostedOn) results = testResults;
                }
            }

            return results;
        }

        /// <summary>
        /// Set test results based on Results.
        /// </summary>
        public void SetTestResultForReasoner(Test test, ResultBy resultBy, Result result, DateTime startDateTime, 
            DateTime endDateTime, string resultValue, string failOutcomeID, OutcomeType outcomeType)
        { 
            // Looks up the compiled entry by test ID to learn which source currently supplies this
            // test's result.
            TestResult testResult = CompiledResults.FindTestResultByTestID(test.ID);
            if (testResult != null)
            {
                // Same source: the compiled entry is updated in place, with each setter called
                // with false. Entries that CompileCurrentResults adds are clones, so this changes
                // the compiled copy rather than the set it came from.
                if (testResult.ResultBy == resultBy)
                {
                    // Purpose is to update the xml file at next log and not lose state for active session.
                    // We may not want to assign to anything else though because outcomes are overridden.
                    testResult.SetResult(result, outcomeType, false);
                    testResult.SetStartDateTime(startDateTime, false);
                    testResult.SetEndDateTime(endDateTime, false);
                    testResult.SetOutcomeID(failOutcomeID, false); // Note: outcome changes are delta switches, not wholesale.
                }
                else
                {
                    // Different source: the test's result is removed from the current applied set
                    // of the old source, then a new TestResult is added to the current set of the
                    // new source.
                    TestResults trCurrent = null;
                    switch (testResult.ResultBy)
                    {
                        case ResultBy.Import:
                            trCurrent = GetCurrentResultsOfType(ResultBy.Import);
                            break;
                        case ResultBy.ManualEntry:
                            trCurrent = GetCurrentResultsOfType(ResultBy.ManualEntry);
                            break;
                        case ResultBy.Guided:
                            trCurrent = GetCurrentResultsOfType(ResultBy.Guided);
                            break;
                        case ResultBy.FaultCodes:
                            trCurrent = GetCurrentResultsOfType(ResultBy.FaultCodes);
                            break;
                        case ResultBy.History:
                            trCurrent = GetCurrentResultsOfType(ResultBy.History);
                            break;
                        case ResultBy.Unknown:
                            break;
                    }

                    trCurrent?.RemoveTestResult(test.ID);

                    // Only Import, ManualEntry and Guided can receive a new result; for
                    // FaultCodes, History or Unknown the old entry is still removed and nothing
                    // replaces it.
                    TestResults trNew = null;
                    switch (resultBy)
                    {
                        case ResultBy.Import:
                            trNew = GetCurrentResultsOfType(ResultBy.Import);
                            break;
                        case ResultBy.ManualEntry:
                            trNew = GetCurrentResultsOfType(ResultBy.ManualEntry);
                            break;
                        case ResultBy.Guided:
                            trNew = GetCurrentResultsOfType(ResultBy.Guided);
                            break;
                        case ResultBy.Unknown:
                            break;
                        case ResultBy.FaultCodes:
                            break;
                        case ResultBy.History:
                            break;
                    }


                    // Nothing recompiles here; CompiledResults keeps its entries until
                    // CompileCurrentResults runs.
                    if (trNew != null)
                    {
                        testResult = new TestResult(test, resultBy, result, startDateTime, endDateTime, 
                            resultValue, failOutcomeID, outcomeType);
                        trNew.AddTestResult(testResult);
                    }
                }
            }
            else
            {
                // No compiled entry yet: the result goes into the current set of the requested
                // source, under the same three-source limit.
                TestResults trNew = null;
                switch (resultBy)
                {
                    case ResultBy.Import:
                        trNew = GetCurrentResultsOfType(ResultBy.Import);
                        break;
                    case ResultBy.ManualEntry:
                        trNew = GetCurrentResultsOfType(ResultBy.ManualEntry);
                        break;
                    case ResultBy.Guided:
                        trNew = GetCurrentResultsOfType(ResultBy.Guided);
                        break;
                    case ResultBy.Unknown:
                        break;
                    case ResultBy.FaultCodes:
                        break;
                    case ResultBy.History:
                        break;
                }

                if (trNew != null)
                {
                    testResult = new TestResult(test, resultBy, result, startDateTime, endDateTime, 
                        resultValue, failOutcomeID, outcomeType);
                    trNew.AddTestResult(testResult);
                }
            }
        }
    }
}
