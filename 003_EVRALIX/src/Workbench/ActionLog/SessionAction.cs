using EVRALIX.Collections;
using EVRALIX.Project.Design.Suspects;
using EVRALIX.Project.Design;
using EVRALIX.Project.Diagnostics;
using EVRALIX.Project.Maintenance;
using EVRALIX.Project.Tests.Results;
using EVRALIX.Project.Tests;
using EVRALIX.Project;
using System;
using System.Collections.Generic;
using System.Text;

namespace EVRALIX.Workbench.ActionLog
{
  /// <summary>
  /// Describes an action taken during the session
  /// </summary>
  public class SessionAction
  {   
        #region Properites

        /// <remarks/>
        public string Action { get; set; }

    /// <remarks/>
    public string Summary { get; set; }

    /// <remarks/>
    public string UserName { get; set; }

    /// <remarks/>
    public DateTime ActionDate { get; set; }

    /// <remarks/>
    public object? ActionObject { get; set; }

    /// <remarks/>
    public string ActionDetail { get; set; }

    #endregion

    #region Constructor

    /// <remarks/>
    internal SessionAction(string action, string summary, string userName, DateTime actionDate, object? actionObject, string actionDetail)
    {
      // Every factory below goes through this constructor, so ActionDate is set by the caller
      // rather than stamped here.
      Action = action;
      Summary = summary;
      UserName = userName;
      ActionDate = actionDate;
      ActionObject = actionObject;
      ActionDetail = actionDetail;
    }

    #endregion

    #region Internal Static Methods

    /// <summary>
    /// Returns a new Session Action for the requested test result
    /// </summary>
    /// <param name="testResult">The test result</param>
    /// <param name="username">The username</param>
    /// <returns></returns>
    internal static SessionAction? GetTestResultAction(TestResult testResult, string username)
    {
      if (testResult == null)
        return null;

      // A default DateTime (year 1, midnight) marks a test result that never recorded a start
      // time.
      DateTime dateReset = new DateTime();

      string action = string.Empty;
      string scaption = string.Empty;
      Result result = testResult.Result;
      // Results outside the five handled values leave action and caption empty, and the summary
      // then begins with a blank caption.
      switch (result)
      {
        case Result.Pass:
          action = "Passed Test";
          scaption = "Passed test result";
          break;
        case Result.Fail:
          action = "Failed Test";
          scaption = "Failed test result";
          break;
        case Result.Aborted:
          action = "Aborted Test";
          scaption = "Aborted test";
          break;
        case Result.Unknown:
          action = "Cleared Test Result";
          scaption = "Clear result for test";
          break;
        case Result.Skip:
          action = "Skipped Test";
          scaption = "Skipped test";
          break;
      }

      string summary;
      // The outcome ID is shown only for failures, so a stale FailOutcomeID left on a passed or
      // skipped result is not reported.
      if (testResult.Result == Result.Fail && !string.IsNullOrWhiteSpace(testResult.FailOutcomeID))
        summary = string.Format("{0} [{1}] outcome [{2}].", scaption, testResult.TestName, testResult.FailOutcomeID);
      else
        summary = string.Format("{0} [{1}]", scaption, testResult.TestName);
      
      StringBuilder detail = new StringBuilder();
      // Aborted results get no source sentence under any ResultBy, and fault code entry only
      // covers pass and fail; in those cases the detail starts with a leading line break.
      switch (testResult.ResultBy)
      {
        case ResultBy.Import:
          if (result == Result.Pass)
            detail.Append("Passed test result imported from test results file.");
          else if (result == Result.Fail)
            detail.Append("Failed test result imported from test results file.");
          else if (result == Result.Unknown)
            detail.Append("Test result set to unknown using test results file.");
          else if (result == Result.Skip)
            detail.Append("Test result set to skipped using test results file.");
          break;
        case ResultBy.ManualEntry:
          if (result == Result.Pass)
            detail.Append("Passed test result manually entered using test result dialog.");
          else if (result == Result.Fail)
            detail.Append("Failed test result manually entered using test result dialog.");
          else if (result == Result.Unknown)
            detail.Append("Test result set to unknown using test results dialog.");
          else if (result == Result.Skip)
            detail.Append("Test result set to skipped using test results dialog.");
          break;
        case ResultBy.Guided:
          if (result == Result.Pass)
            detail.Append("Passed test using guided troubleshooting.");
          else if (result == Result.Fail)
            detail.Append("Failed test using guided troubleshooting.");
          else if (result == Result.Unknown)
            detail.Append("Test result set to unknown using guided troubleshooting.");
          else if (result == Result.Skip)
            detail.Append("Test result set to skipped using guided troubleshooting.");
          break;
        case ResultBy.FaultCodes:
          if (result == Result.Pass)
            detail.Append("Passed test using fault code entry dialog.");
          else if (result == Result.Fail)
            detail.Append("Failed test using fault code entry dialog.");
          break;
        case ResultBy.History:
          if (result == Result.Pass)
            detail.Append("Passed test result loaded from historical data.");
          else if (result == Result.Fail)
            detail.Append("Failed test result loaded from historical data.");
          else if (result == Result.Unknown)
            detail.Append("Unknown test result loaded from historical data.");
          else if (result == Result.Skip)
            detail.Append("Test skipped result loaded from historical data.");
          break;
      }

      // Add detail for fail outcome
      if (testResult.Result == Result.Fail && !string.IsNullOrWhiteSpace(testResult.FailOutcomeID))
        detail.Append(string.Format("\r\nTest [{0}] Outcome [{1}]:", testResult.TestName, testResult.FailOutcomeID));
      else
        detail.Append(string.Format("\r\nTest [{0}]:", testResult.TestName));

      // Comparing against a default DateTime keeps "Start Time: 1/1/0001" out of the log for
      // results that were never timed.
      if(!testResult.StartDateTime.Equals(dateReset))
        detail.Append(string.Format("\r\nStart Time: {0}", testResult.StartDateTime.ToString()));

      detail.Append(string.Format("\r\nResult: {0}", testResult.Result));

      if (!string.IsNullOrWhiteSpace(testResult.ResultValue))
        detail.Append(string.Format("\r\nResult Value: {0}", testResult.ResultValue));

      // The action time is the moment of logging, not the test's start time, and the test result
      // itself is kept as the action object.
      return new SessionAction(action, summary, username, DateTime.Now, testResult, detail.ToString());
    }

    /// <summary>
    /// Returns a new Session Action for the requested test result import action
    /// </summary>
    /// <param name="resultsType">The import type</param>
    /// <param name="filename">The import file name</param>
    /// <param name="importTime">The import date/time</param>
    /// <param name="username">The user name</param>
    /// <returns></returns>
    internal static SessionAction GetImportAction(TestResultsType resultsType, string filename, DateTime importTime, string username)
    {
      // The import time goes into both the action text and ActionDate, so the entry is dated when
      // the import happened rather than when it was logged.
      string action = string.Format("Imported test results on {0}.", importTime);
      string summary = string.Format("Test Results Format: {0}\r\nFilename: {1}", resultsType.ToDescription(), filename);
      return new SessionAction(action, summary, username, importTime, null, string.Empty);

    }
    
    /// <summary>
    /// Get a new Session Action for the the specified repair test (fail)
    /// </summary>
    /// <param name="repairTest">The repair test</param>
    /// <param name="username">The username</param>
    /// <param name="design">The design</param>
    /// <param name="repairItems">The repair items</param>
    /// <returns></returns>
    internal static SessionAction? GetRepairAction(Test repairTest, string username, ProjectData design, RootFailureCollection repairItems)
    {
      // Check whether repair was actually requested
      Coverage? coverage = repairTest.FailCoverage;
      // A test without fail coverage has nothing to repair, so no action is produced and the
      // caller must handle null.
      if (coverage == null)
        return null;
      
      // Get all of the suspect items that would be eliminated if this test's fail coverage is run
      FailureMode? fm;
      // One SuspectedFailures instance is shared across both loops so that root lists built from
      // failure modes and from functions use the same state.
      SuspectedFailures suspectedFailures = new SuspectedFailures() { RepairItems = repairItems };
      SortedIntList ids = coverage.TestFailureMode_IDs;
      int count = ids.Count;

      // Get the suspect list to use for processing
      SuspectItem suspects = new SuspectItem(null, 0, new SuspectedConnectionCollection(), new SuspectedConnectionCollection());

      for (int i = 0; i < count; i++)
      {
        fm = design.FailureModes.Find(ids[i]);
        if (fm != null)
        {
          // Failure modes not attached to a design item cannot form a root list and are skipped.
          if (fm.ParentItemObject == null)
            continue;

          SuspectItem item = SuspectItem.GetRootList(fm, repairItems, suspectedFailures);
          // AddOrInsertItemList merges into the existing children, so two IDs that resolve to the
          // same item are not simply listed twice.
          if (item != null)
            SuspectItem.AddOrInsertItemList(suspects.Children, item);
        }
      }

      Function? function;
      ids = coverage.TestFunction_IDs;
      count = ids.Count;
      for (int i = 0; i < count; i++)
      {
        function = design.Functions.Find(ids[i]);
        if (function != null)
        {
          if (function.ParentItemObject == null)
            continue;

          SuspectItem item = SuspectItem.GetRootList(function, repairItems, suspectedFailures);
          if (item != null)
            SuspectItem.AddOrInsertItemList(suspects.Children, item);
        }
      }
      
      // The count is of top-level repair items after merging, not of IDs in the coverage; for
      // example, three failure modes on one item give "Repair 1 Items".
      string summaryLabel = string.Format("Repair {0} Items", suspects.Children.Count);
      StringBuilder summary = new StringBuilder();
      AddChildNodes(summary, suspects.Children, 0);

      //Session actions should include the repair test right now, just so for historical data we can get the list of test repairs
      return new SessionAction(summaryLabel, summary.ToString(), username, DateTime.Now, repairTest, string.Empty);
    }

    /// <summary>
    /// Get a new Session Action for the the specified fault group repair (fail)
    /// </summary>
    /// <param name="step">The diagnostic step</param>
    /// <param name="faultGroup">The fault group</param>
    /// <param name="username">The username</param>
    /// <param name="design">The design</param>
    /// <param name="resetString">The reset string</param>
    /// <returns></returns>
    internal static SessionAction? GetFaultGroupRepair(DiagnosticStep step, FaultGroup faultGroup, string username, ProjectData design, string resetString)
    {
      // A missing step, fault group or design yields no action rather than an exception.
      if (step == null || faultGroup == null || design == null)
        return null;

      MaintenanceProcedure? mp = design.FindMaintenanceProcedureByID(faultGroup.ExecutionID);
      // Only steps that run a maintenance procedure and whose fault group resolves to a known
      // procedure can be logged as repairs.
      if (!(step.Execution is MaintenanceProcedureExecution execution) || mp == null)
        return null;
      RootFailureCollection repairItems = new RootFailureCollection();
      
      // Add all actions as designitems even if they may not be related to the execution anymore based on configuration cses
      foreach (var act in mp.Actions)
        repairItems.Add(act.DesignItem, true, act.IsolatedFailProb);

      FailureMode? fm;
      SuspectedFailures suspectedFailures = new SuspectedFailures();
      SortedIntList ids = execution.RootFailureMode_IDs;
      int count = ids.Count;

      // Get the suspect list to use for processing
      SuspectItem suspects = new SuspectItem(null, 0, new SuspectedConnectionCollection(), new SuspectedConnectionCollection());

      for (int i = 0; i < count; i++)
      {
        fm = design.FailureModes.Find(ids[i]);
        if (fm != null && fm.ParentItemObject != null)
        {
          SuspectItem? item = SuspectItem.GetRootList(fm, repairItems, suspectedFailures);
          if (item != null)
            SuspectItem.AddOrInsertItemList(suspects.Children, item);
        }
      }

      Function? function;
      ids = execution.RootFunction_IDs;
      count = ids.Count;
      for (int i = 0; i < count; i++)
      {
        function = design.Functions.Find(ids[i]);
        if (function != null && function.ParentItemObject != null)
        {
          SuspectItem item = SuspectItem.GetRootList(function, repairItems, suspectedFailures);
          if (item != null)
            SuspectItem.AddOrInsertItemList(suspects.Children, item);
        }
      }
      
      string summaryLabel = string.Format("Repair {0} Items", suspects.Children.Count);
      StringBuilder summary = new StringBuilder();
      // The summary is a comma-separated list of top-level item names; children without an item
      // object add a separator and no name.
      foreach (var obj in suspects.Children)
      {
        ItemList? itemList = obj as ItemList;
        if(itemList != null)
        {
          if (summary.Length > 0)
            summary.Append(',');

          if (itemList.IItemObject != null)
            summary.Append(itemList.IItemObject.Name);
        }

      }
      // The maintenance type is prepended after the list is built, so the check for a leading
      // comma only sees item names.
      summary.Insert(0, faultGroup.MaintenanceType.ToString() + " ");

      StringBuilder detail = new StringBuilder();
      AddChildNodes(detail, suspects.Children, 0);
      // The reset string always ends the detail on its own line, even when there are no suspects.
      detail.Append("\r\n" + resetString);

      //Session actions should include the repair fault group right now, just so for historical data we can get the list of fault group repairs
      return new SessionAction(summaryLabel, summary.ToString(), username, DateTime.Now, faultGroup, detail.ToString());
    }
    /// <summary>
    /// Writes a tree of repair items, indenting each nesting level by five spaces.
    /// </summary>
    private static void AddChildNodes(StringBuilder summary, List<object> children, int depth)
    {
      foreach (object? suspect in children)
      {
        ItemList? itemList = suspect as ItemList;
        if (itemList != null)
        {
          // When the builder is still empty at the top level, a "Repair: " prefix comes before the
          // first entry, and the item name then adds its own "Repair: ".
          if (summary.Length > 0)
            summary.Append("\r\n");
          else if (depth == 0)
            summary.Append("Repair: ");

          for (int i = 0; i < depth; i++)
            summary.Append("     ");

          if (itemList.IItemObject != null)
            summary.Append(string.Format("Repair: {0}", itemList.IItemObject.Name));

          // Recursion depth follows the nesting depth of ItemList children.
          AddChildNodes(summary, itemList.Children, depth + 1);
          continue;
        }

        FailureItem? failureInfo = suspect as FailureItem;
        if (failureInfo != null)
        {
          // Failures always start a new line, even when the builder is empty.
          summary.Append("\r\n");
          for (int i = 0; i < depth; i++)
            summary.Append("     ");

          summary.Append(string.Format("  Failure: {0}", failureInfo.Name));
        }
      }
    }

    /// <summary>
    /// Returns a new Session Action for setting the model of the UUT
    /// </summary>
    /// <param name="model">The model</param>
    /// <param name="username">The use name</param>
    /// <returns></returns>
    internal static SessionAction GetSessionActionForSetModel(string model, string username)
    {
      string action = "Edit UUT";
      string summary = string.Format("Set UUT Model to [{0}].", model);
      // The raw model string is kept as the action object, so later readers can get the value
      // without parsing the summary.
      return new SessionAction(action, summary, username, DateTime.Now, model, string.Empty);
    }

    /// <summary>
    /// Returns a new Session Action for setting the unit ID of the UUT
    /// </summary>
    /// <param name="unitID">The unit ID</param>
    /// <param name="username">The use name</param>
    /// <returns></returns>
    internal static SessionAction GetSessionActionForSetUnitID(string unitID, string username)
    {
      string action = "Edit UUT";
      string summary = string.Format("Set UUT Unit ID to [{0}].", unitID);
      return new SessionAction(action, summary, username, DateTime.Now, unitID, string.Empty);
    }

    /// <summary>
    /// Returns the new Session Action for the specified UUT
    /// </summary>
    /// <param name="uut">The UUT</param>
    /// <param name="username">The user name</param>
    /// <returns></returns>
    internal static SessionAction GetSessionActionForSetUUT(UUT uut, string username)
    {
      string action = "Edit UUT";
      string summary = string.Format("UUT Set:  Model [{0}], Unit ID [{1}]", uut.Name, uut.ID);
      return new SessionAction(action, summary, username, DateTime.Now, uut, string.Empty);
    }

    internal static SessionAction GetSessionActionForBeginTroubleshooting(DateTime dateTime, string username)
    {
      string action = "Begin troublshooting";
      string summary = string.Format("Troublshooting started on {0}.", dateTime.ToString());
      // The start time given by the caller goes into the summary, while ActionDate is when the
      // entry was made.
      return new SessionAction(action, summary, username, DateTime.Now, dateTime, string.Empty);
    }

    internal static SessionAction GetSessionActionForRestartTroubleshooting(DateTime dateTime, string username)
    {
      string action = "Restart Troubleshooting";
      string summary = string.Format("Restarted troublshooting on {0}. All test results cleared.", dateTime.ToString());
      return new SessionAction(action, summary, username, DateTime.Now, dateTime, string.Empty);
    }

    internal static SessionAction GetSessionActionForComment(string caption, string message, string detail, string username, DateTime dateTime)
    {
      // Unlike the other factories, a comment keeps the date supplied by the caller as its
      // ActionDate.
      return new SessionAction(caption, message, username, dateTime, null, detail);
    }

    /// <summary>
    /// Returns a new Session Action for the specified step
    /// </summary>
    /// <param name="priorStep">The step to back up to</param>
    /// <param name="username">The user name</param>
    /// <returns></returns>
    internal static SessionAction GetBackupAction(AbstractStep priorStep, string username)
    {
      string action = "Backup to Prior Test";
      string summary = string.Format("Backup to reperform prior test [{0}].", priorStep.Description);
      // The step being returned to is stored so the backup can be traced to that step.
      return new SessionAction(action, summary, username, DateTime.Now, priorStep, string.Empty);
    }

    #endregion
  }
}
