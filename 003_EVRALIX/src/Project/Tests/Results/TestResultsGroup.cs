/*
 * Merges several sources of test results into one compiled TestResults: monitor results, fault
 * codes, guided troubleshooting and manual entry. CompileCurrentResults clears the compiled set
 * and applies each source in a fixed order. ApplyResults merges each entry into the compiled entry
 * with the same test ID, or adds a clone if there is none, and moves PostedOn forward to the
 * latest time seen. When notify is true, listeners hear of each rebuild through
 * CollectedResultsChanged.
 */
using System;
using System.Collections.Generic;

namespace EVRALIX.Project.Tests.Results;

public class TestResultsGroup
{
    public TestResults? GuidedTroubleshootingResults {  get; set; }
    public TestResults? ManualEntryResults { get; set; }
    public List<TestResults> MonitorResults { get; private set; } = new List<TestResults>();
    public FaultCodes? FaultCodes { get; private set; }
    public TestResults CompiledResults { get; private set; } = new TestResults();


    /// <summary>
    /// An event that is raised whenever the compiled results are rebuilt via CompileCurrentResults.
    /// </summary>
    public event EventHandler? CollectedResultsChanged;
    /// <summary>
    /// Calls the CollectedResultsChanged event.  Used to force notification of changes to the
    /// compiled results.
    /// </summary>
    protected void OnCollectedResultsChanged(EventArgs e)
    {
        this.CollectedResultsChanged?.Invoke(this, e);
    }

    /// <summary>
    /// Initializes an empty test results group.
    /// </summary>
    public TestResultsGroup()
    {
    }

    public TestResultsGroup(FaultCodes faultCodes)
    {
        this.FaultCodes = faultCodes;
        if (!this.FaultCodes.IsEmpty)
        {
            // Guided troubleshooting results exist only when there are fault codes; otherwise the
            // property stays null and compilation skips it.
            this.GuidedTroubleshootingResults = new TestResults();            
        }

        // Only this constructor compiles at once; the loading constructor and
        // CreateNewResultsGroup leave CompiledResults empty until CompileCurrentResults is called.
        this.CompileCurrentResults(true);
    }

    /// <summary>
    /// Loads a TestResultsGroup from existing results.
    /// </summary>
    public TestResultsGroup(TestResults guidedTroubleshootingResults, TestResults manualEntryResults, List<TestResults> monitorResults, FaultCodes faultCodes)
    {
        this.GuidedTroubleshootingResults = guidedTroubleshootingResults;
        this.ManualEntryResults = manualEntryResults;
        this.MonitorResults.AddRange(monitorResults);
        this.FaultCodes = faultCodes;
    }

    public static TestResultsGroup CreateNewResultsGroup(FaultCodes faultCodes)
    {
        // Sets FaultCodes but creates no guided results and neither compiles nor notifies.
        return new TestResultsGroup
        {
            FaultCodes = faultCodes
        };
    }

    /// <summary>
    /// Compiles the current results of the TestResultsGroup.
    /// </summary>
    public void CompileCurrentResults(bool notify = true)
    {
        this.CompiledResults.Clear();

        // Order matters: monitor results come first and manual entry last, so each later source is
        // merged over entries already compiled for the same test.
        foreach (TestResults results in this.MonitorResults)
        {
            this.ApplyResults(results);
        }

        if (this.FaultCodes is not null)
        {
            this.ApplyResults(this.FaultCodes);
        }

        if (this.GuidedTroubleshootingResults != null)
        {
            this.ApplyResults(this.GuidedTroubleshootingResults);
        }

        if (this.ManualEntryResults != null)
        {
            this.ApplyResults(this.ManualEntryResults);
        }

        if (notify)
        {
            this.OnCollectedResultsChanged(EventArgs.Empty);
        }
    }

    private void ApplyResults(TestResults results)
    {
        // A source not marked as applied adds nothing, not even to PostedOn.
        if (!results.IsApplied)
        {
            return;
        }

        if (this.CompiledResults.PostedOn < results.PostedOn)
        {
            this.CompiledResults.PostedOn = results.PostedOn;
        }

        foreach (TestResult testResult in results)
        {
            // A result with a null Test finds no match and is added as a new entry.
            TestResult? compiledTestResult = this.FindCompiledTestResultByTest(testResult.Test);

            if (compiledTestResult != null)
            {
                compiledTestResult.ApplyResult(testResult);

                // PostedOn keeps the latest end time: if it is 10:00 and the merged entry ends at
                // 10:30, it becomes 10:30, while an earlier end leaves it as it is.
                if (this.CompiledResults.PostedOn < compiledTestResult.EndDateTime)
                {
                    this.CompiledResults.PostedOn = compiledTestResult.EndDateTime;
                }
            }
            else
            {
                // The clone is added, not the source entry, and later sources merge into that
                // clone.
                this.CompiledResults.AddTestResult(testResult.Clone());

                if (this.CompiledResults.PostedOn < testResult.EndDateTime)
                {
                    this.CompiledResults.PostedOn = testResult.EndDateTime;
                }
            }
        }
    }

    public TestResult? FindCompiledTestResultByTest(Test? test)
    {
        if (test == null)
        {
            return null;
        }

        return this.CompiledResults.FindTestResultByTestID(test.ID);
    }


}
