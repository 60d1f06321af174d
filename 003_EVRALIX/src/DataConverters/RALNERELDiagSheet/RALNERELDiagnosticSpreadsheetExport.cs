/*
 * Builds an Excel workbook through the Open XML SDK that lays out a diagnostic procedure as task
 * sheets. Export stores the diagnostic, its design and the options in static properties, creates
 * the stylesheet, and adds one worksheet per detection step of the design's first procedure. Each
 * worksheet gets two yellow header rows (title and author, then fault group, unified fault codes
 * and task number), an initial-setup table header and a block of blank bordered rows. The public
 * helpers walk a step graph recursively through fail successors, the pass successor and nested
 * procedures, and collect tests, maintenance procedures, conditions, resources or fault codes into
 * lists the caller supplies. Most of the helpers read Design and Options from the static
 * properties, so those must be assigned, normally by Export, before the helpers are called.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using EVRALIX.Project;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using EVRALIX.Project.Diagnostics;
using EVRALIX.Project.Types;
using System;
using EVRALIX.Project.Design;
using Item = EVRALIX.Project.Design.Item;
using EVRALIX.Project.Maintenance;
using EVRALIX.Project.Tests.Implement;
using EVRALIX.Project.Tests;
using EVRALIX.Utility;
using EVRALIX.Workbench;

namespace EVRALIX.DataConverters.RALNERELDiagSheet
{
    /// <summary>
    /// All state lives in static properties, so every call in one process reads whichever
    /// Diagnostic, Design and Options were assigned last, whether by Export or directly.
    /// </summary>
    public static class RALNERELDiagnosticSpreadsheetExport
    {
        /// <summary>
        /// Set the Diagnostic design to export.
        /// </summary>
        public static WorkbenchDiagnostic? Diagnostic { get; set; } = null;


        /// <summary>
        /// Export assigns this from diagnostic.Design. Most collectors return early or produce
        /// nothing while it is null; the fault-code walkers use null-conditional access instead.
        /// </summary>
        public static ProjectData? Design { get; set; } = null;

        /// <summary>
        /// Holds the export choices: where the title, author, fault codes and task number come
        /// from, and how test steps are formatted. The header builders read it through this
        /// property rather than through a parameter.
        /// </summary>
        public static  RALNERELDiagnosticSpreadsheetOptions? Options { get; set; } = null;


        // Style indices (must align with Styles in the stylesheet)
        private const uint StyleDefault = 0;
        /// <summary>
        /// Each value is a position in the CellFormats list built by CreateStylesheet, so 1 selects
        /// the yellow fill with a thin border and 5 selects the thin border alone. Reordering that
        /// list silently changes the look of every cell that uses these constants.
        /// </summary>
        private const uint StyleYellowBorder = 1;
        private const uint StyleUnderlineBorder = 2;
        private const uint StyleGreenHeaderBorder = 3;
        private const uint StyleLightGreenBorder = 4;
        private const uint StyleBorderOnly = 5;

        /// <summary>
        /// Entry point for exporting a data collection diagnostic.
        /// </summary>
        public static void Export(WorkbenchDiagnostic diagnostic, RALNERELDiagnosticSpreadsheetOptions options, string filePath)
        {
            // Missing input ends the call without creating a file and without touching the static
            // properties.
            if (diagnostic == null || diagnostic.Design == null || options == null || string.IsNullOrWhiteSpace(filePath))
                return;

            // The three assignments must come before any sheet is built, because
            // ExportProcedureHeader and the line builders read these properties instead of taking
            // parameters.
            Diagnostic = diagnostic;
            Design = diagnostic.Design;
            Options = options;
            // The using block disposes the package, which writes all parts to filePath when the
            // block ends.
            using (SpreadsheetDocument spreadsheetDocument = SpreadsheetDocument.Create(filePath, SpreadsheetDocumentType.Workbook))
            {
                WorkbookPart workbookPart = spreadsheetDocument.AddWorkbookPart();
                workbookPart.Workbook = new Workbook();

                // The stylesheet is attached first so that the StyleIndex values written on cells
                // point at formats that exist in the saved workbook.
                WorkbookStylesPart stylesPart = workbookPart.AddNewPart<WorkbookStylesPart>();
                stylesPart.Stylesheet = CreateStylesheet();
                stylesPart.Stylesheet.Save();

                // The sheet list starts empty; ExportProcedureHeader appends one Sheet entry for
                // each worksheet part it creates.
                Sheets sheets = workbookPart.Workbook.AppendChild(new Sheets());

                // Only the design's first procedure is exported; ExportProcedure does nothing when
                // it is null.
                ExportProcedure(workbookPart, sheets, Design.FirstProcedure);

                // The workbook is saved after every sheet has been appended, so the saved Sheets
                // list names every worksheet part.
                workbookPart.Workbook.Save();
            }
        }


        /// <summary>
        /// Each detection step becomes its own worksheet, with sheet IDs counting up from 1. Three
        /// detection steps produce sheets 1, 2 and 3, named TASK, TASK2 and TASK3 by
        /// ExportProcedureHeader.
        /// </summary>
        private static void ExportProcedure(WorkbookPart workbookPart, Sheets sheets, DiagnosticProcedure? procedure)
        {
            if( procedure == null )
                return;

            uint sheetCount = 1;
            // Cast throws InvalidCastException when it reaches an element that is not a
            // DiagnosticStep, which ends the export inside the open document.
            foreach (DiagnosticStep step in procedure.DetectionSteps.Cast<DiagnosticStep>())
            {
                ExportProcedureHeader(workbookPart, sheets, step, sheetCount);
                sheetCount++;
            }
        }

        /// <summary>
        /// Gets the design comments, top design attributes and procedure test used for the task title and author.
        /// </summary>
        /// <param name="diagnostic"></param>
        /// <param name="designComments"></param>
        /// <param name="topAttributes"></param>
        /// <param name="procedureTest"></param>
        public static void GetDesignDetails(WorkbenchDiagnostic diagnostic, out DesignComments? designComments, out DesignAttributes? topAttributes, out Test? procedureTest)
        {
            // All three outputs are cleared first, so an early return or any lookup that finds
            // nothing leaves them null for the caller.
            designComments = null;
            topAttributes = null;
            procedureTest = null;
            if (diagnostic == null || diagnostic.Design == null )
                return;

            ProjectData design = diagnostic.Design;
            // Design-level metadata if needed
            designComments = design.DesignComments.Find(dc => dc.Parent_Item_ID == 1000);
            // The first DesignAttributes with parent item 1000 is taken, the same parent ID used
            // for the comments lookup; any later matches are ignored.
            foreach (DesignAttributes da in design.DesignAttributes)
            {
                if (da.Parent_Item_ID == 1000)
                {
                    topAttributes = da;
                    break;
                }
            }

            // Task-level attributes
            DiagnosticProcedure procedure = design.FirstProcedure;
            // A procedure test is resolved only when the first procedure has exactly one detection
            // step; with zero or several steps procedureTest stays null.
            if( procedure != null && procedure.DetectionSteps.Count == 1)
            {
                // The as-cast yields null when the first step does not execute a diagnostic
                // procedure, and no test is looked up in that case.
                DiagnosticProcedureExecution? procedureExecution = procedure.FirstStep?.Execution as DiagnosticProcedureExecution;
                if (procedureExecution != null )
                {
                    // The nested procedure is located among the first strategy's secondary
                    // procedures by the execution's ID. When the execution is absent the lookup
                    // uses ID 0.
                    DiagnosticProcedure? childProcedure = design.FirstStrategy?.SecondaryProcedures.Find(procedureExecution?.ID ?? 0);
                    if( childProcedure != null ) 
                    {
                        // The procedure's own Test is preferred. When it is null, the design's
                        // test list is searched using the procedure's ID as a test ID.
                        procedureTest = childProcedure.Test;
                        if( procedureTest == null )
                            procedureTest = design.Tests.FindTestByID(childProcedure.ID);
                    }
                }
            }   
        }

        /// <summary>
        /// Returns exactly two strings, "Title: …" first and "Author: …" second, which
        /// ExportProcedureHeader places in A1 and F1 by index. Null options, diagnostic or design
        /// give an empty list instead.
        /// </summary>
        public static List<string> GetProcedureLine1Values(RALNERELDiagnosticSpreadsheetOptions options, WorkbenchDiagnostic diagnostic, DesignComments? designComments, DesignAttributes? topAttributes, Test? procedureTest)
        {
            if (options == null || diagnostic == null || diagnostic.Design == null)
                return [];

            ProjectData design = diagnostic.Design;

            List<string> result = new List<string>();

            string title = string.Empty;
            // A source that no case handles leaves title empty, and the fallback below then
            // applies.
            switch (options.ProcedureTitleSource)
            {
                case ProcedureTitleSource.DesignName:
                    title = diagnostic.Name;
                    break;
                case ProcedureTitleSource.DesignAttribute:
                    if (topAttributes != null)
                    {
                        // The first attribute whose template name equals the configured name is
                        // used, rendered with the attribute's own ToString.
                        Attr? titleAttr = topAttributes.Attributes.Find(a => a.Template?.Name == options.ProcedureTitleAttribute);
                        if (titleAttr != null)
                            title = titleAttr.ToString();
                    }
                    break;
                case ProcedureTitleSource.ExplicitlyDefined:
                    title = options.ProcedureTitleExplicit;
                    break;
                case ProcedureTitleSource.ProcedureTestName:
                    if( procedureTest != null )
                        title = procedureTest.Name;
                    break;
                case ProcedureTitleSource.ProcedureTestPrompt:
                    if (procedureTest != null)
                        title = procedureTest.Prompt;
                    break;
                case ProcedureTitleSource.ProcedureTestAttribute:
                    if (procedureTest != null)
                    {
                        Attr? titleAttr = procedureTest.Attributes.Find(a => a.Template?.Name == options.ProcedureTitleAttribute);
                        if (titleAttr != null)
                            title = titleAttr.ToString();
                    }
                    break;
            }
            // A blank title from any source falls back to the diagnostic's name. For example,
            // ProcedureTestName with a null procedureTest produces "Title: " followed by the
            // diagnostic name.
            if (string.IsNullOrWhiteSpace(title))
                title = diagnostic.Name;
            result.Add($"Title: {title}");

            // Unlike the title, the author has no fallback, so a missing contact or attribute
            // yields the bare text "Author: ".
            string author = string.Empty;
            switch (options.ProcedureAuthorSource)
            {
                case ProcedureAuthorSource.DesignContact:
                    if( designComments != null )
                        author = designComments.Contact;
                    break;
                case ProcedureAuthorSource.DesignAttribute:
                    if (topAttributes != null)
                    {
                        Attr? attr = topAttributes.Attributes.Find(a => a.Template?.Name == options.ProcedureAuthorAttribute);
                        if (attr != null)
                            author = attr.ToString();
                    }
                    break;
                case ProcedureAuthorSource.ProcedureTestAttribute:
                    if (procedureTest != null)
                    {
                        Attr? attr = procedureTest.Attributes.Find(a => a.Template?.Name == options.ProcedureAuthorAttribute);
                        if (attr != null)
                            author = attr.ToString();
                    }
                    break;
                case ProcedureAuthorSource.ExplicitlyDefined:
                    author = options.ProcedureAuthorExplicit;
                    break;
            }
            // String interpolation renders a null author as empty text, so a null explicit author
            // still yields "Author: ".
            result.Add($"Author: {author}");

            return result;
        }

        /// <summary>
        /// Gets the title to show for an isolation test.
        /// </summary>
        /// <param name="options"></param>
        /// <param name="test"></param>
        /// <returns></returns>
        public static string GetIsolationTestTitle(RALNERELDiagnosticSpreadsheetOptions options, Test test)
        {
            // With TestPrompt, a missing procedure falls back to the test name right away. Any
            // source that produces a blank title, including an unmatched attribute, is replaced by
            // test.Name below.
            string title = string.Empty;
            switch (options.IsolationPromptSource)
            {
                case IsolationTestPromptSource.TestName:
                    title = test.Name;
                    break;
                case IsolationTestPromptSource.TestPrompt:
                    title = test.Procedure?.Prompt ?? test.Name;
                    break;
                case IsolationTestPromptSource.TestAttribute:
                    Attr? titleAttr = test.Attributes.Find(a => a.Template?.Name == options.IsolationPromptAttribute);
                    if (titleAttr != null)
                        title = titleAttr.ToString();
                    break;
            }
            if (string.IsNullOrWhiteSpace(title))
                title = test.Name;
            return title;
        }

        /// <summary>
        /// Returns three strings in a fixed order: "Fault Group:", "Unified Fault Code: …" and
        /// "Task#: …". Row 2 of each sheet places them at indices 0, 1 and 2. If Design, Options or
        /// step is null the result is empty.
        /// </summary>
        public static List<string> GetProcedureLine2Values(AbstractStep step)
        {
            if (Design == null || Options == null || step == null)
                return [];

            // The fault-group label is written without a value.
            List<string> result = new();
            result.Add($"Fault Group:");

            if( step == null )
            {
                result.Add($"Unified Fault Code: <Undefined>"); 
                result.Add($"Task#: <Undefined>");    
                return result;
            }

            Test? test = null;
            DesignAttributes? designAttributes = null;

            // The SortedSet removes duplicate codes and keeps them ordered, so the joined text is
            // the same whatever order the codes were found in.
            SortedSet<string> faultCodes = new SortedSet<string>();

            //get fault codes
            ProcedureFCSource source = Options.ProcedureFCSource;
            switch (source)
            {
                case ProcedureFCSource.DesignAttribute:
                    //get design attributes
                    designAttributes = Design.DesignAttributes.Find(da => da.ID == 1000);
                    // This lookup matches DesignAttributes on its own ID of 1000. The task-number
                    // branch reuses the result instead of searching again.
                    if( designAttributes != null )
                    {
                        Attr? attr = designAttributes.Attributes.FindAttibuteByName(Options.ProcedureFCAttribute);
                        if( attr != null )
                        {
                            string fc = attr.ToString();
                            faultCodes.Add(fc);
                        }
                    }
                    break;

                case ProcedureFCSource.ProcedureTestAttribute:
                    //get test attributes
                    DiagnosticProcedureExecution? procede = null;
                    // A test is found only when the step runs a diagnostic procedure. For any
                    // other step type the test stays null and no code is added. The variable is
                    // shared with the task-number branch below.
                    if (step.Execution.ExecutionType == ExecutionType.DiagnosticProcedure)
                    {
                        procede = (DiagnosticProcedureExecution)step.Execution;
                        test = Design.Tests.FindTestByID(procede.TestID);
                    }
                    if (test != null)
                    {
                        Attr? attr = test.Attributes.FindAttibuteByName(Options.ProcedureFCAttribute);
                        if (attr != null)
                        {
                            string fc = attr.ToString();
                            faultCodes.Add(fc);
                        }
                    }
                    break;

                // Every test reachable from the step is gathered, and each attribute value is
                // treated as a comma-separated list. For example, "B2, A1" on one test and "A1" on
                // another give the set {A1, B2}. An entry made only of spaces survives
                // RemoveEmptyEntries and is added as an empty string after trimming.
                case ProcedureFCSource.CombinedTestAttributes:
                    //get fault codes for all tests in the procedure
                    List<Test> tests = new();
                    GetTestsForStep(step, tests);
                    foreach (Test t in tests)
                    {
                        Attr? attr = t.Attributes.FindAttibuteByName(Options.ProcedureFCAttribute);
                        if (attr != null)
                        {
                            string fc = attr.ToString();
                            if( !string.IsNullOrWhiteSpace(fc))
                            {
                                string[] parts = fc.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                                foreach( string part in parts)
                                {
                                    string trimmedFC = part.Trim();
                                    faultCodes.Add(trimmedFC);
                                }
                            }
                        }
                    }
                    break;

                // Maintenance procedures reachable from the step supply the codes. Each attribute
                // value is added whole, without splitting on commas.
                case ProcedureFCSource.FaultGroupAttribute:
                    List<MaintenanceProcedure> mainProcs = new();
                    GetMPForStep(step, mainProcs);
                    foreach(MaintenanceProcedure mp in mainProcs )
                    {
                        Attr? attr = mp.Attributes.FindAttibuteByName(Options.ProcedureFCAttribute);
                        if (attr != null)
                        {
                            string fc = attr.ToString();
                            if (!string.IsNullOrWhiteSpace(fc))
                            {
                                faultCodes.Add(fc);
                            }
                        }
                    }
                    break;


                case ProcedureFCSource.ExplicitlyDefined:
                    if (!string.IsNullOrWhiteSpace(Options.ProcedureFCExplicit))
                    {
                        faultCodes.Add(Options.ProcedureFCExplicit);
                    }
                    break;
            }

            // The first code is prefixed with a space after the label's own trailing space. The
            // set {A1, B2} becomes "Unified Fault Code:  A1, B2" with two spaces, and an empty set
            // leaves just "Unified Fault Code: ".
            StringBuilder sb = new StringBuilder();
            sb.Append($"Unified Fault Code: ");
            bool first = true;
            foreach (string s in faultCodes)
            {
                if (first)
                {
                    sb.AppendFormat(" {0}", s);
                    first = false;
                }
                else
                {
                    sb.AppendFormat(", {0}", s);
                }
            }
            result.Add(sb.ToString());

            // The builder is cleared and reused for the task-number line.
            sb.Clear();
            sb.Append($"Task#: ");
            switch (Options.ProcedureTaskSource)
            {
                case ProcedureTaskSource.DesignName:
                    sb.Append(Design.Name);
                    break;

                case ProcedureTaskSource.DesignAttribute:
                    //get attr
                    if (designAttributes == null)
                    {
                        // The lookup runs only when the fault-code branch has not already found
                        // the design attributes.
                        designAttributes = Design.DesignAttributes.Find(da => da.ID == 1000);
                    }
                    if (designAttributes != null)
                    {
                        Attr? attr = designAttributes.Attributes.FindAttibuteByName(Options.ProcedureTaskAttribute);
                        if (attr != null)
                        {
                            sb.Append(attr.ToString());
                        }
                    }
                    break;

                case ProcedureTaskSource.ProcedureTestAttribute:
                    //get attr
                    if (test == null && step.Execution.ExecutionType == ExecutionType.DiagnosticProcedure)
                    {
                        // If no test came from the fault-code branch, the test is looked up by the
                        // execution's TestID and then, failing that, by the execution's own ID. A
                        // step that does not run a diagnostic procedure leaves the task number
                        // blank.
                        DiagnosticProcedureExecution execution = (DiagnosticProcedureExecution)step.Execution;
                        test = Design.Tests.FindTestByID(execution.TestID);
                        if (test == null)
                            test = Design.Tests.FindTestByID(execution.ID);
                    }
                    if (test != null)
                    {
                        Attr? attr = test.Attributes.FindAttibuteByName(Options.ProcedureTaskAttribute);
                        if (attr != null)
                        {
                            sb.Append(attr.ToString());
                        }
                    }
                    break;

                case ProcedureTaskSource.ExplicitlyDefined:
                    sb.Append(Options.ProcedureTaskExplicit);
                    break;
            }

            result.Add(sb.ToString());

            return result;
        }

        /// <summary>
        /// Appends tests depth-first as an extension on a step. A test step adds its test (or the
        /// design test whose ID equals the step ID), then visits its fail successors and then its
        /// pass successor. A procedure step adds the procedure's test and the test named by the
        /// execution's TestID, so the same test can appear twice, and then visits the procedure's
        /// detection steps. The procedure step's own fail and pass successors are not followed.
        /// </summary>
        public static void GetTestsForStep(this AbstractStep step, List<Test> tests)
        {
            if(Design == null )
            {
                return;
            }

            switch (step.Execution.ExecutionType)
            {
                case ExecutionType.Test:
                    Test? test = (step.Execution as TestExecution)?.Test;
                    if( test == null )
                    {
                        test = Design.Tests.FindTestByID( step.ID );
                    }
                    if (test != null)
                        tests.Add(test);
                    foreach (AbstractStep? failStep in step.NextFailSteps)
                    {
                        GetTestsForStep(failStep, tests);
                    }
                    if( step.NextPassStep != null )
                    {
                        GetTestsForStep(step.NextPassStep, tests);
                    }
                    break;

                case ExecutionType.DiagnosticProcedure:
                    // This direct cast is reached only after ExecutionType reports
                    // DiagnosticProcedure; if the object were of another type the cast would
                    // throw.
                    DiagnosticProcedureExecution? procExecution = (DiagnosticProcedureExecution)step.Execution;  
                    DiagnosticProcedure? proc = procExecution.Procedure;
                    if (proc == null)
                    {
                        return;
                    }
                    test = proc.Test;
                    if (test == null )
                    {
                        test = Design.Tests.FindTestByID(proc.TestID);
                    }
                    if (test != null)
                    {
                        tests.Add(test);
                    }
                    // This lookup runs regardless of the one above, so one procedure step can
                    // contribute two tests.
                    test = Design.Tests.FindTestByID(procExecution.TestID);
                    if (test != null)
                    {
                        tests.Add(test);
                    }
                    foreach (AbstractStep? detectStep in proc.DetectionSteps)
                    {
                        if (detectStep != null)
                        {
                            GetTestsForStep(detectStep, tests);
                        }
                    }
                    break;
            }
        }


        /// <summary>
        /// Collects maintenance procedures reachable from the step. Test steps contribute nothing
        /// themselves and only pass the walk on to their fail successors and then their pass
        /// successor. Procedure steps descend into their detection steps. Maintenance steps are
        /// leaves that add the procedure found by the execution's ID.
        /// </summary>
        public static void GetMPForStep(this AbstractStep step, List<MaintenanceProcedure> mainProcs)
        {
            if (Design == null)
            {
                return;
            }
            DiagnosticProcedure? proc;
            MaintenanceProcedureExecution? mpExecution;
            MaintenanceProcedure? mainProc;

            switch (step.Execution.ExecutionType)
            {
                case ExecutionType.Test:
                    foreach (AbstractStep? failStep in step.NextFailSteps)
                    {
                        GetMPForStep(failStep, mainProcs);
                    }
                    if (step.NextPassStep != null)
                    {
                        GetMPForStep(step.NextPassStep, mainProcs);
                    }
                    break;
                case ExecutionType.DiagnosticProcedure:
                    proc = (step.Execution as DiagnosticProcedureExecution)?.Procedure;
                    if (proc == null)
                    {
                        return;
                    }
                    foreach (AbstractStep? detectStep in proc.DetectionSteps)
                    {
                        if (detectStep != null)
                        {
                            GetMPForStep(detectStep, mainProcs);
                        }
                    }
                    break;
                case ExecutionType.MaintenanceProcedure:

                    mpExecution = step.Execution as MaintenanceProcedureExecution;
                    if (mpExecution == null)
                        return;

                    // The execution's ID is used as the maintenance procedure's ID; an unresolved
                    // ID adds nothing.
                    mainProc = Design.FindMaintenanceProcedureByID(mpExecution.ID);
                    if( mainProc != null )
                        mainProcs.Add(mainProc);
                    break;
                default:
                    break;
            }
        }


        /// <summary>
        /// Fills a SortedList keyed by condition ID, so the result is ordered by ID and holds each
        /// condition once. Unlike GetTestsForStep, this walk follows the fail and pass successors
        /// of every step type, but it does not enter the detection steps of a nested procedure.
        /// </summary>
        public static void GetListConditions(SortedList<int, SystemCondition> conditions, AbstractStep step)
        {
            if (Design == null || step == null)
                return;

            switch (step.Execution.ExecutionType)
            {
                case ExecutionType.Test:
                    Test? test = (step.Execution as TestExecution)?.Test;
                    AddTestConditions(conditions, test);
                    break;
                case ExecutionType.DiagnosticProcedure:

                    // For a procedure step, the procedure's Test is preferred, with a fallback to
                    // the design test whose ID equals the procedure's TestID.
                    DiagnosticProcedure? procedure = (step.Execution as DiagnosticProcedureExecution)?.Procedure;
                    test = procedure?.Test;
                    if( test == null && procedure != null)
                    {
                        test = Design.Tests.FindTestByID(procedure.TestID);
                    }
                    if( test != null)
                    {
                        AddTestConditions(conditions, test);
                    }
                    break;

                case ExecutionType.MaintenanceProcedure:
                    break;
                case ExecutionType.End:
                    break;
            }

            foreach (AbstractStep? failstep in step.NextFailSteps)
            {
                GetListConditions(conditions, failstep);
            }
            if (step.NextPassStep != null)
            {
                GetListConditions(conditions, step.NextPassStep);
            }
        }


        /// <summary>
        /// A condition is skipped when it is already present or when any ID in its exclusion list
        /// is already a key. The result therefore depends on visiting order: if condition 5
        /// excludes 7 and 7 was added first, 5 is dropped; if 5 comes first, 7 is still added
        /// unless it excludes 5.
        /// </summary>
        public static void AddTestConditions(SortedList<int, SystemCondition> conditions, Test test)
        {
            if (Design == null || test == null || test.Procedure == null)
                return;

            foreach (ConditionMatch condMatch in test.Procedure.Implementation.ConditionIDs)
            {
                SystemCondition? condition = Design.Conditions.Find(condMatch.ConditionID);
                // The ContainsKey guard matters because SortedList.Add throws ArgumentException on
                // a duplicate key.
                if (condition != null && !conditions.ContainsKey(condition.ID))
                {
                    bool hasOverride = false;
                    foreach (int id in condition.Int_Exclusion_IDs )
                    {
                        if(conditions.ContainsKey(id))
                        {
                            hasOverride = true;
                            break;
                        }
                    }
                    if (!hasOverride)
                    {
                        conditions.Add(condMatch.ConditionID, condition);
                    }
                }
            }
        }

        /// <summary>
        /// Walks the same way as GetListConditions: it visits the fail and pass successors of every
        /// step, and the resources found are keyed and ordered by resource ID.
        /// </summary>
        public static void GetRequiredResources(SortedList<int, Resource> resources, AbstractStep step)
        {
            if (Design == null || step == null)
                return;

            switch (step.Execution.ExecutionType)
            {
                case ExecutionType.Test:
                    Test? test = (step.Execution as TestExecution)?.Test;
                    AddTestResource(resources, test);
                    break;
                case ExecutionType.DiagnosticProcedure:

                    DiagnosticProcedure? procedure = (step.Execution as DiagnosticProcedureExecution)?.Procedure;
                    test = procedure?.Test;
                    if (test == null && procedure != null)
                    {
                        test = Design.Tests.FindTestByID(procedure.TestID);
                    }
                    if (test != null)
                    {
                        AddTestResource(resources, test);
                    }
                    break;

                case ExecutionType.MaintenanceProcedure:
                    break;
                case ExecutionType.End:
                    break;
            }

            foreach (AbstractStep? failstep in step.NextFailSteps)
            {
                GetRequiredResources(resources, failstep);
            }
            if (step.NextPassStep != null)
            {
                GetRequiredResources(resources, step.NextPassStep);
            }
        }


        /// <summary>
        /// Adds each resource ID of the test's implementation that resolves in the design; IDs
        /// already in the list are skipped so that Add cannot throw on a duplicate key.
        /// </summary>
        private static void AddTestResource(SortedList<int, Resource> resources, Test test)
        {
            if (Design == null || test == null || test.Procedure == null)
                return;

            foreach (int id in test.Procedure.Implementation.ResourceIDs)
            {
                Resource? resource = Design.Resources.Find(id);
                if (resource != null && !resources.ContainsKey(resource.ID))
                {
                    resources.Add(id, resource);
                }
            }
        }


        /// <summary>
        /// Returns the labels of the test's precondition matches, sorted by
        /// StringUtil.PartialCompare. Postconditions and other match types are ignored.
        /// conditionCount is incremented by ref for every label added, so a caller can total counts
        /// across several calls. A null test or implementation returns an empty list and leaves the
        /// count unchanged.
        /// </summary>
        public static List<string> GetPreTestConditions(Test test, ref int conditionCount)
        {
            List<string> result = new();
            if( Design == null || test?.Procedure?.Implementation == null )
            {
                return result;
            }

            foreach (ConditionMatch condMatch in test.Procedure.Implementation.ConditionIDs)
            {
                if (condMatch.ConditionType == ConditionType.Precondition)
                {
                    SystemCondition? condition = Design.Conditions.Find(condMatch.ConditionID);
                    if (condition != null)
                    {
                        result.Add(condition.Label);
                        conditionCount++;
                    }
                }
            }

            result.Sort( (s1,s2) => { return StringUtil.PartialCompare(s1, s2); });

            return result;
        }


        /// <summary>
        /// Counts the implementation's resource IDs that resolve in the design and adds that number
        /// to materialsCount. The returned list gets no entries, so the materials column of the
        /// setup table stays blank while the count still sizes the table.
        /// </summary>
        public static List<string> GetTestMaterials(Test test, ref int materialsCount)
        {
            List<string> result = new();
            if (Design == null || test?.Procedure?.Implementation == null)
            {
                return result;
            }

            foreach (int id in test.Procedure.Implementation.ResourceIDs)
            {
                if(Design.Resources.Find(id) != null)
                {
                    materialsCount++;
                }
            }

            return result;
        }


        /// <summary>
        /// Builds one worksheet for a detection step and registers it in the workbook's sheet list.
        /// Rows and merged ranges are collected separately and then joined into the Worksheet in
        /// the order the schema requires.
        /// </summary>
        private static void ExportProcedureHeader(WorkbookPart workbookPart, Sheets sheets, DiagnosticStep step, uint sheetId)
        {
            if( Diagnostic == null || Design == null )
                return;

            ProjectData design = Design;

            WorksheetPart worksheetPart = workbookPart.AddNewPart<WorksheetPart>();
            SheetData sheetData = new SheetData();
            MergeCells mergeCells = new MergeCells();

            // get design data
            DesignComments? designComments = design.DesignComments.Find(dc => dc.ID == 1000);
            // The design comments and top attributes are both matched on their own ID of 1000,
            // unlike GetDesignDetails, which matches on the parent item ID.
            DesignAttributes? topAttributes = design.DesignAttributes.Find(da => da.ID == 1000);
            Test? procedureTest = null;
            // The procedure test comes only from a procedure step's TestID, with 0 used when the
            // execution is missing. For any other step type it stays null, and the setup lists
            // below come back empty.
            if (step != null && step.Execution.ExecutionType == ExecutionType.DiagnosticProcedure)
            {
                DiagnosticProcedureExecution? procedureExecution = (DiagnosticProcedureExecution)step.Execution;
                procedureTest = design.Tests.FindTestByID(procedureExecution?.TestID ?? 0);
            }

            // --- Row 1 ---
            List<string> line1Strings = GetProcedureLine1Values(Options, Diagnostic, designComments, topAttributes, procedureTest);
            // Row 1 merges A1:D1 for the title and F1:G1 for the author; E1 is left as an empty
            // yellow cell between them.
            uint row1 = 1;
            Row headerRow1 = CreateRow(row1, CreateCell("A", row1, line1Strings[0], StyleYellowBorder), CreateCell("B", row1, "", StyleYellowBorder), CreateCell("C", row1, "", StyleYellowBorder), CreateCell("D", row1, "", StyleYellowBorder), CreateCell("E", row1, "", StyleYellowBorder), CreateCell("F", row1, line1Strings[1], StyleYellowBorder), CreateCell("G", row1, "", StyleYellowBorder));
            sheetData.Append(headerRow1);
            mergeCells.Append(new MergeCell() { Reference = "A1:D1" });
            mergeCells.Append(new MergeCell() { Reference = "F1:G1" });

            // --- Row 2 ---
            List<string> line2Strings = GetProcedureLine2Values(step);
            // Row 2 merges A2:B2 for the fault-group label, C2:E2 for the fault codes and F2:G2
            // for the task number.
            uint row2 = 2;
            Row headerRow2 = CreateRow(row2, CreateCell("A", row2, line2Strings[0], StyleYellowBorder), CreateCell("B", row2, "", StyleYellowBorder), CreateCell("C", row2, line2Strings[1], StyleYellowBorder), CreateCell("D", row2, "", StyleYellowBorder), CreateCell("E", row2, "", StyleYellowBorder), CreateCell("F", row2, line2Strings[2], StyleYellowBorder), CreateCell("G", row2, "", StyleYellowBorder));
            sheetData.Append(headerRow2);
            mergeCells.Append(new MergeCell() { Reference = "A2:B2" });
            mergeCells.Append(new MergeCell() { Reference = "C2:E2" });
            mergeCells.Append(new MergeCell() { Reference = "F2:G2" });

            // --- Row 3 (Table Header) ---
            uint row3 = 3;
            // Only columns B and C carry headings, in the light-green centred style; the other
            // columns get a border only.
            Row tableHeader = CreateRow(row3, CreateCell("A", row3, "", StyleBorderOnly), CreateCell("B", row3, "INITIAL SETUP", StyleLightGreenBorder), CreateCell("C", row3, "MATERIALS NEEDED", StyleLightGreenBorder), CreateCell("D", row3, "", StyleBorderOnly), CreateCell("E", row3, "", StyleBorderOnly), CreateCell("F", row3, "", StyleBorderOnly), CreateCell("G", row3, "", StyleBorderOnly));
            sheetData.Append(tableHeader);

            // get conditions and materials for initial setup
            int conditionCount = 0;
            // Both helpers tolerate a null procedureTest and then return empty lists with their
            // counts left at zero.
            List<string> conditions = GetPreTestConditions(procedureTest, ref conditionCount);
            int materialCount = 0;
            List<string> materials = GetTestMaterials(procedureTest, ref materialCount);

            // The table height is the larger of the two counts plus padding: 2 extra rows when
            // that maximum is below 2, otherwise 1. For example, 0 and 0 give 2 and rowCount 3, so
            // rows 4 to 6 are written. 3 conditions and 1 material give 4 and rowCount 5, so rows
            // 4 to 8 are written.
            int tableCount = ((conditionCount <= materialCount) ? materialCount : conditionCount);
            if( tableCount < 2)
            {
                tableCount += 2;
            }
            else
            {
                tableCount += 1;
            }

            // add one more for detailed instructions
            int rowCount = tableCount + 1;

            // Next rows (initial setup + materials)
            for (int i = 0; i < rowCount; i++)
            {
                // Data rows start directly under the table header, at row 4.
                uint row = (uint)(row3 + 1 + i);
                // Indices past the end of either list produce empty cells, which CreateCell writes
                // with a style but no value.
                string initConditionString = (i < conditions.Count) ? conditions[i] : "";
                string materialString = (i < materials.Count) ? materials[i] : "";
                Row r = CreateRow(row, CreateCell("A", row, "", StyleBorderOnly), CreateCell("B", row, initConditionString, StyleBorderOnly), CreateCell("C", row, materialString, StyleBorderOnly), CreateCell("D", row, "", StyleBorderOnly), CreateCell("E", row, "", StyleBorderOnly), CreateCell("F", row, "", StyleBorderOnly), CreateCell("G", row, "", StyleBorderOnly));
                sheetData.Append(r);
            }

            //merge E and F cells downward
            uint toRow = (uint)(3 + 1 + rowCount);  // 1 more for initial setup and one more for detailed notes
            // toRow is 4 + rowCount, so with rowCount 5 the rows written are 4 to 8 and the merged
            // range is E3:F9. Row 3's E and F cells are empty, so the merge hides nothing.
            mergeCells.Append(new MergeCell() { Reference = $"E3:F{toRow}" });

            StringBuilder sb = new StringBuilder();
            sb.Append("AMBUGUITY GROUP(s)");

            // SheetData is appended first and the merge list is inserted right after it, because
            // the worksheet schema expects mergeCells to follow sheetData.
            var worksheet = new Worksheet();
            worksheet.Append(sheetData);

            worksheet.InsertAfter(mergeCells, sheetData);

            worksheetPart.Worksheet = worksheet;
            worksheetPart.Worksheet.Save();

            // The first sheet is named TASK and later ones add their ID, so ID 2 becomes TASK2.
            // The names stay unique because ExportProcedure gives each sheet a distinct ID.
            string sheetName = sheetId == 1 ? $"TASK" : $"TASK{sheetId}";

            // Id is the relationship ID that links this Sheet entry to the worksheet part just
            // saved.
            Sheet sheet = new Sheet()
            {
                Id = workbookPart.GetIdOfPart(worksheetPart),
                SheetId = sheetId,
                Name = sheetName
            };
            sheets.Append(sheet);
        }


        /// <summary>
        /// Starts a fault-code walk from a test step by handing its fail successors and then its
        /// pass successor to GetFaultCodesForStep. The step itself contributes nothing, and other
        /// step types add nothing.
        /// </summary>
        public static void AppendAmbiguityGroups(List<string> faultCodes, StringBuilder ambiguityGroups, AbstractStep step)
        {
            switch (step.Execution.ExecutionType)
            {
                case ExecutionType.Test:
                    foreach (AbstractStep? failstep in step.NextFailSteps)
                    {
                        GetFaultCodesForStep(faultCodes, ambiguityGroups, failstep);
                    }
                    if (step.NextPassStep != null)
                    {
                        GetFaultCodesForStep(faultCodes, ambiguityGroups, step.NextPassStep);
                    }
                    break;
                case ExecutionType.DiagnosticProcedure:
                case ExecutionType.MaintenanceProcedure:
                case ExecutionType.End:
                    break;
            }
        }

        /// <summary>
        /// Recursively gathers fault-code strings into a list that keeps duplicates and appends
        /// ambiguity-group text. Test steps pass the walk on to their successors. Procedure steps
        /// walk the fail and pass successors of each detection step, not the detection steps
        /// themselves. Maintenance steps supply the codes and text.
        /// </summary>
        public static void GetFaultCodesForStep(List<string> faultCodes, StringBuilder ambiguityGroups, AbstractStep step)
        {
            DiagnosticProcedureExecution? procedureExecution = null;
            DiagnosticProcedure? detectionProc = null;
            switch (step.Execution.ExecutionType)
            {
                case ExecutionType.Test:
                    foreach (AbstractStep? failstep in step.NextFailSteps)
                    {
                        GetFaultCodesForStep(faultCodes, ambiguityGroups, failstep);
                    }
                    if (step.NextPassStep != null)
                    {
                        GetFaultCodesForStep(faultCodes, ambiguityGroups, step.NextPassStep);
                    }
                    break;

                case ExecutionType.DiagnosticProcedure:
                    procedureExecution = step.Execution as DiagnosticProcedureExecution;
                    // The as-cast is followed by direct member access, so this case relies on the
                    // execution really being a DiagnosticProcedureExecution.
                    detectionProc = procedureExecution.Procedure;
                    if (detectionProc == null)
                    {
                        // try to find the secondary procedure by ID
                        DiagnosticStrategy? successStrategy = Design?.FirstStrategy;
                        if (successStrategy != null)
                        {
                            foreach (DiagnosticProcedure proc in successStrategy.SecondaryProcedures)
                            {
                                if (proc.ID == procedureExecution.ID)
                                {
                                    // When the procedure is found by ID, it is written back to the
                                    // execution, so later walks over the same design find it
                                    // directly without searching again.
                                    procedureExecution.Procedure = proc;
                                    detectionProc = proc;
                                    break;
                                }
                            }
                        }
                    }

                    if (detectionProc == null)
                    {
                        break;
                    }
                    foreach (AbstractStep? detectStep in detectionProc.DetectionSteps)
                    {
                        foreach (AbstractStep? failstep in detectStep.NextFailSteps)
                        {
                            GetFaultCodesForStep(faultCodes, ambiguityGroups, failstep);
                        }
                        if (detectStep.NextPassStep != null)
                        {
                            GetFaultCodesForStep(faultCodes, ambiguityGroups, detectStep.NextPassStep);
                        }
                    }
                    break;

                case ExecutionType.MaintenanceProcedure:

                    MaintenanceProcedureExecution? mpExecution = step.Execution as MaintenanceProcedureExecution;
                    if (mpExecution == null)
                        break;

                    MaintenanceProcedure? mp = Design?.FindMaintenanceProcedureByID(mpExecution.ID);
                    // Without a configured attribute name, or without a matching maintenance
                    // procedure, the step adds neither a code nor any ambiguity text.
                    if (mp == null || string.IsNullOrWhiteSpace(Options?.FaultCodeAttribute))
                        break;

                    // Find fault code attribute
                    Attr? fcAttr = mp.Attributes.FindAttibuteByName(Options?.FaultCodeAttribute);
                    // Because this break comes first, a maintenance procedure that lacks the
                    // fault-code attribute also adds no ambiguity text.
                    if (fcAttr == null)
                        break;

                    string fcString = fcAttr.ToString();
                    if (!string.IsNullOrWhiteSpace(fcString))
                    {
                        faultCodes.Add(fcString);
                    }

                    // Build ambiguity group text from MP actions
                    if (mp.Actions.Count > 0)
                    {
                        // Each maintenance procedure with actions starts a new line, then lists
                        // the context names of the items that resolve, separated by commas. The
                        // count covers only resolved items, so unresolved ones leave no stray
                        // comma: two resolved items X and Y give "\r\nX, Y".
                        ambiguityGroups.Append("\r\n");
                        int count = 0;
                        foreach (MaintenanceAction action in mp.Actions )
                        {
                            Item? item = Design?.Items.Find(action.DesignItem);
                            if (item != null)
                            {
                                if (count > 0) ambiguityGroups.Append(", ");
                                ambiguityGroups.Append(item.GetContextName());
                                count++;
                            }
                        }
                    }

                    break;
                case ExecutionType.End:
                    break;
            }

        }


        /// <summary>
        /// Writes isolation blocks for a step. One block is written for each non-null fail
        /// successor whose diagnostic step is a test. The pass successor is considered only when
        /// the step is not a detection test. currentRow and testnumber are advanced by ref through
        /// ExportTestIsolationStep.
        /// </summary>
        private static void ProcessIsolation(DiagnosticStep step, SheetData sheetData, MergeCells mergeCells, ref int currentRow, ref int testnumber)
        {
            foreach (AbstractStep? failStep in step.NextFailSteps)
            {
                if (failStep == null )
                    continue;

                switch (failStep.GetDiagnosticStep().Execution.ExecutionType)
                {
                    case ExecutionType.Test:
                        ExportTestIsolationStep(step, sheetData, mergeCells, ref currentRow, ref testnumber);
                        break;
                    case ExecutionType.DiagnosticProcedure:
                        break;
                    case ExecutionType.MaintenanceProcedure:
                        break;
                    case ExecutionType.End:
                        break;
                }
            }
            if (!step.IsDetectionTest)
            {
                AbstractStep? passStep = step.NextPassStep;
                if (passStep == null)
                    return;
                switch (passStep.GetDiagnosticStep().Execution.ExecutionType)
                {
                    case ExecutionType.Test:
                        ExportTestIsolationStep(step, sheetData, mergeCells, ref currentRow, ref testnumber);
                        break;
                    case ExecutionType.DiagnosticProcedure:
                        break;
                    case ExecutionType.MaintenanceProcedure:
                        break;
                    case ExecutionType.End:
                        break;
                }
            }
        }


        /// <summary>
        /// Writes a condition row, a header row and the outcome rows for a test step, and merges
        /// the header cells down. The step's execution must be a TestExecution with a Test,
        /// otherwise nothing is written and the counters are unchanged.
        /// </summary>
        private static void ExportTestIsolationStep(DiagnosticStep step, SheetData sheetData, MergeCells mergeCells, ref int rownumber, ref int testnumber)
        {
            if (step == null || step.Execution == null)
                return;

            TestExecution? stepExecution = step.Execution as TestExecution;
            if (stepExecution == null)
                return;

            Test? isolationTest = stepExecution.Test;
            if (isolationTest == null)
                return;

            // resolve the procedure to get preconditions
            EVRALIX.Project.Tests.Implement.Implementation? proc = isolationTest.Procedure?.Implementation;

            StringBuilder stepConditions = new StringBuilder();
            // With CombinedTestPreConditions, every match except postconditions is included and
            // joined with ", ". With ProcedureTestAttribute, the attribute text is used as is. Any
            // other source leaves the condition cell empty.
            switch (Options?.ProcedureConditionSource)
            {
                case ProcedureConditionSource.CombinedTestPreConditions:
                    if (proc != null)
                    {
                        foreach (ConditionMatch condMatch in proc.ConditionIDs)
                        {
                            if (condMatch.ConditionType != ConditionType.Postcondition)
                            {
                                SystemCondition? condition = Design?.Conditions.Find(condMatch.ConditionID);
                                if (condition != null)
                                {
                                    if (stepConditions.Length > 0)
                                        stepConditions.Append(", ");
                                    stepConditions.Append(condition.Label);
                                }
                            }
                        }
                    }
                    break;
                case ProcedureConditionSource.ProcedureTestAttribute:
                    Attr? titleAttr = isolationTest.Attributes.Find(a => a.Template?.Name == Options?.ProcedureConditionAttribute);
                    if (titleAttr != null)
                        stepConditions.Append(titleAttr.ToString());
                    break;
            }

            // Row: Test condition
            uint r = (uint)rownumber;
            // The condition text goes in column C of the current row, and rownumber then moves to
            // the header row.
            Row conditionRow = CreateRow(r, CreateCell("A", r, "", StyleBorderOnly), CreateCell("B", r, "", StyleBorderOnly), CreateCell("C", r, stepConditions.ToString(), StyleBorderOnly), CreateCell("D", r, "", StyleBorderOnly), CreateCell("E", r, "", StyleBorderOnly), CreateCell("F", r, "", StyleBorderOnly), CreateCell("G", r, "", StyleBorderOnly));
            sheetData.Append(conditionRow);
            rownumber++;

            // Row: Column headers
            r = (uint)rownumber;

            string title1 = string.Empty;
            // Unlike GetIsolationTestTitle, there is no fallback to the test name here; a missing
            // prompt or attribute becomes empty text.
            switch (Options?.IsolationPromptSource)
            {
                case IsolationTestPromptSource.TestName:
                    title1 = isolationTest.Name;
                    break;
                case IsolationTestPromptSource.TestPrompt:
                    title1 = isolationTest.Procedure?.Prompt;
                    break;
                case IsolationTestPromptSource.TestAttribute:
                    Attr? titleAttr = isolationTest.Attributes.Find(a => a.Template?.Name == Options.IsolationPromptAttribute);
                    if (titleAttr != null)
                        title1 = titleAttr.ToString();
                    break;
            }
            if (title1 == null)
                title1 = string.Empty;


            // The header's E and F cells are merged under "Link Prompt", matching the E/F merge
            // used in the setup table.
            Row header = CreateRow(r, CreateCell("A", r, "Major Step #", StyleGreenHeaderBorder), CreateCell("B", r, title1, StyleGreenHeaderBorder), CreateCell("C", r, "Steps", StyleGreenHeaderBorder), CreateCell("D", r, "Choice", StyleGreenHeaderBorder), CreateCell("E", r, "Link Prompt", StyleGreenHeaderBorder), CreateCell("F", r, "", StyleGreenHeaderBorder), CreateCell("G", r, "PF", StyleGreenHeaderBorder));
            sheetData.Append(header);
            mergeCells.Append(new MergeCell() { Reference = $"E{r}:F{r}" });
            rownumber++;

            // Main data rows
            int pfCount = 1;
            // A single outcome row is written unless the test is multi-outcome, in which case
            // there is one row per fail step, and possibly none.
            if (isolationTest.IsMultiOutcomeTest)
            {
                pfCount = stepExecution.FailSteps.Count;
            }
            for (int i = 0; i < pfCount; i++)
            {
                // Outcome rows start two rows below the header. Starting at row 10 with pfCount 2,
                // the condition row is 10, the header is 11, the outcome rows are 13 and 14, the
                // merges are A11:A14, B11:B14 and C11:C14, and rownumber ends at 14.
                uint pfRow = (uint)(rownumber + 1 + i);
                Row mainRow = CreateRow(pfRow, CreateCell("A", pfRow, "", StyleLightGreenBorder), CreateCell("B", pfRow, "", StyleLightGreenBorder), CreateCell("C", pfRow, "", StyleLightGreenBorder), CreateCell("D", pfRow, "", StyleLightGreenBorder), CreateCell("E", pfRow, "", StyleLightGreenBorder), CreateCell("F", pfRow, "", StyleLightGreenBorder), CreateCell("G", pfRow, "", StyleLightGreenBorder));
                sheetData.Append(mainRow);
            }
            uint mergeTop = r;
            uint mergeBottom = (uint)(rownumber + pfCount);
            // With pfCount 0 the A merge is skipped, while B and C still merge from the header row
            // down to the row after it.
            if( pfCount > 0)
            {
                mergeCells.Append(new MergeCell() { Reference = $"A{mergeTop}:A{mergeBottom}" });
            }
            mergeCells.Append(new MergeCell() { Reference = $"B{mergeTop}:B{mergeBottom}" });
            mergeCells.Append(new MergeCell() { Reference = $"C{mergeTop}:C{mergeBottom}" });

            StringBuilder sb = new StringBuilder();
            int stepnum = 1;
            // TestDescription uses the test's description as is. Otherwise each implementation
            // operation goes on its own line, numbered by its position from 1 or, with
            // FromStepOperation, by the Substep_Num of the step operation whose ID matches.
            if (Options?.StepFormat == TestStepFormat.TestDescription)
            {
                sb.Append(isolationTest.Description);
            }
            else if (proc != null)
            {
                foreach (Operation operation in proc.Operations)
                {
                    if( sb.Length > 0 )
                    {
                        sb.Append("\r\n");
                    }
                    string stepNumStr = stepnum.ToString();
                    if (Options != null)
                    {
                        if (Options.TestOperationsNumbering == TestOperationsNumbering.FromStepOperation)
                        {
                            // find the step operation in the step execution
                            if (stepExecution != null)
                            {
                                foreach (StepOperation so in stepExecution.Operations)
                                {
                                    if (so.Operation_ID == operation.Opeartion_ID)
                                    {
                                        stepNumStr = so.Substep_Num;
                                        break;
                                    }
                                }
                            }
                        }
                        switch (Options.StepFormat)
                        {
                            case TestStepFormat.NumberedStepLabels:
                                // Each format joins its parts with SubstepDelimeter. With a
                                // delimiter of "-", operation 2 labelled Connect gives
                                // "2-Connect". NumberedStepLabelStepPrompts uses the delimiter
                                // twice, as in "2-Connect-Attach lead".
                                sb.AppendFormat("{0}{1}{2}", stepNumStr, Options.SubstepDelimeter, operation.Label);
                                break;
                            case TestStepFormat.NumberedStepPrompts:
                                sb.AppendFormat("{0}{1}{2}", stepNumStr, Options.SubstepDelimeter, operation.Prompt);
                                break;
                            case TestStepFormat.NumberedStepLabelStepPrompts:
                                sb.AppendFormat("{0}{1}{2}{1}{3}", stepNumStr, Options.SubstepDelimeter, operation.Label, operation.Prompt);
                                break;
                            case TestStepFormat.StepLabelStepPrompts:
                                sb.AppendFormat("{0}{1}{2}", operation.Label, Options.SubstepDelimeter, operation.Prompt);
                                break;
                            case TestStepFormat.NumberedStepDescriptions:
                                sb.AppendFormat("{0}{1}{2}", stepNumStr, Options.SubstepDelimeter, operation.Description);
                                break;
                        }
                    }
                    // The number still advances when Options is null or the format has no case, so
                    // those operations add nothing and the count moves on.
                    stepnum++;
                }
            }

            switch( Options?.LimitDescription )
            {
                case TestLimitDescription.None:
                    break;
                case TestLimitDescription.DerivedFromLimits:
                    break;
                case TestLimitDescription.TestName:
                    break;
                case TestLimitDescription.TestPrompt:
                    break;
                case TestLimitDescription.TestAttribute:
                    break;
            }

            int limitCount = proc?.LimitSets.Count ?? 0;

            // The caller continues from mergeBottom, the last outcome row, and each block counts
            // as one test.
            rownumber = (int)mergeBottom;
            testnumber++;
        }

        /// <summary>
        /// An empty or null value yields a cell that has only a reference and a style, so blank
        /// cells keep their borders and fills. Other values are stored in the cell as String-typed
        /// text rather than through a shared string table.
        /// </summary>
        private static Cell CreateCell(string column, uint row, string value, uint styleIndex)
        {
            var cell = new Cell()
            {
                CellReference = $"{column}{row}",
                StyleIndex = styleIndex
            };
            if (!string.IsNullOrEmpty(value))
            {
                cell.DataType = CellValues.String;
                cell.CellValue = new CellValue(value);
            }
            return cell;
        }


        /// <summary>
        /// Cells are appended in the order given, and callers pass columns A to G in order, as the
        /// spreadsheet format requires within a row.
        /// </summary>
        private static Row CreateRow(uint rowIndex, params Cell[] cells)
        {
            var row = new Row() { RowIndex = rowIndex };
            foreach (var c in cells)
            {
                row.Append(c);
            }
            return row;
        }

        // Helper: create the stylesheet with fonts/fills/borders/cellXfs
        private static Stylesheet CreateStylesheet()
        {
            // We'll define:
            //
            // 1) Fonts
            // 2) Fills
            // 3) Borders
            // 4) CellFormats => our "Styles" list, then
            //    Index: 0= default, 1=yellowBorder, 2=underlineBorder, 3=greenHeaderBorder, 4=lightGreenBorder, 5=borderOnly
            //

            var font0 = new Font( // default
                new FontName() { Val = "Calibri" },
                new FontSize() { Val = 11 });

            var fontBold = new Font( // for row1/row2 (bold)
                new FontName() { Val = "Calibri" },
                new FontSize() { Val = 11 },
                new Bold());

            var fontUnderline = new Font(
                new FontName() { Val = "Calibri" },
                new FontSize() { Val = 11 },
                new Underline()
            );

            var fontBoldUnderline = new Font(
                new FontName() { Val = "Calibri" },
                new FontSize() { Val = 11 },
                new Bold(),
                new Underline()
            );


            // The font index is what CellFormat.FontId refers to: 0 is regular, 2 underlined and 3
            // bold underlined. No cell format below points at index 1.
            Fonts fonts = new Fonts(
                font0,        // index 0
                fontBold,     // index 1
                fontUnderline,// index 2
                fontBoldUnderline // index 3
            );

            // The first two fills are the None and Gray125 patterns that spreadsheet applications
            // expect in those slots. That is why yellow, green and light green are fills 2, 3 and
            // 4.
            Fill noFill = new Fill(new PatternFill() { PatternType = PatternValues.None });
            Fill gray125 = new Fill(new PatternFill() { PatternType = PatternValues.Gray125 });
            Fill yellowFill = new Fill(new PatternFill(new ForegroundColor() { Rgb = "FFFFFF00" }) { PatternType = PatternValues.Solid });
            Fill greenFill = new Fill(new PatternFill(new ForegroundColor() { Rgb = "FF92D050" }) { PatternType = PatternValues.Solid });
            Fill lightGreenFill = new Fill(new PatternFill(new ForegroundColor() { Rgb = "FFEBF1DE" }) { PatternType = PatternValues.Solid });

            Fills fills = new Fills(
                noFill,
                gray125,
                yellowFill,
                greenFill,
                lightGreenFill
            );

            // Thin borders use automatic colour on all four sides. The empty diagonal element is
            // included because border children follow a fixed sequence.
            Border thinBorderAll = new Border(
                new LeftBorder(new Color() { Auto = true }) { Style = BorderStyleValues.Thin },
                new RightBorder(new Color() { Auto = true }) { Style = BorderStyleValues.Thin },
                new TopBorder(new Color() { Auto = true }) { Style = BorderStyleValues.Thin },
                new BottomBorder(new Color() { Auto = true }) { Style = BorderStyleValues.Thin },
                new DiagonalBorder()
            );

            Border noBorder = new Border(
                new LeftBorder(),
                new RightBorder(),
                new TopBorder(),
                new BottomBorder(),
                new DiagonalBorder()
            );

            // BorderId 0 means no border and 1 means thin borders; every style except the default
            // uses 1.
            Borders borders = new Borders(
                noBorder,        // index 0 => none
                thinBorderAll    // index 1 => thin
            );

            // Each entry's position is the style index used by the Style constants. The Apply
            // flags mark which of the referenced font, fill, border and alignment take effect.
            CellFormats cellFormats = new CellFormats(
                new CellFormat() // 0: default
                {
                    NumberFormatId = 0,
                    FontId = 0,
                    FillId = 0,
                    BorderId = 0
                },
                new CellFormat() // 1: yellow + border
                {
                    NumberFormatId = 0,
                    FontId = 0,
                    FillId = 2,
                    BorderId = 1,
                    FormatId = 0,
                    ApplyFill = true,
                    ApplyBorder = true
                },
                new CellFormat() // 2: underline + border
                {
                    NumberFormatId = 0,
                    FontId = 2,
                    FillId = 0,
                    BorderId = 1,
                    FormatId = 0,
                    ApplyFont = true,
                    ApplyBorder = true
                },
                new CellFormat() // 3: green header + bold + border
                {
                    NumberFormatId = 0,
                    FontId = 3,
                    FillId = 3,
                    BorderId = 1,
                    FormatId = 0,
                    ApplyFont = true,
                    ApplyFill = true,
                    ApplyBorder = true,
                    ApplyAlignment = true,
                    Alignment = new Alignment() { Horizontal = HorizontalAlignmentValues.Center, Vertical = VerticalAlignmentValues.Center }
                },
                new CellFormat() // 4: lightGreen fill + border
                {
                    NumberFormatId = 0,
                    FontId = 0,
                    FillId = 4,
                    BorderId = 1,
                    FormatId = 0,
                    ApplyFill = true,
                    ApplyBorder = true,
                    ApplyAlignment = true,
                    Alignment = new Alignment() { Horizontal = HorizontalAlignmentValues.Center, Vertical = VerticalAlignmentValues.Center }
                },
                new CellFormat() // 5: border only
                {
                    NumberFormatId = 0,
                    FontId = 0,
                    FillId = 0,
                    BorderId = 1,
                    FormatId = 0,
                    ApplyBorder = true
                }
            );

            // The children are passed in schema order: fonts, fills, borders, cell style formats,
            // then cell formats. The single cell style format is the base that FormatId 0 in each
            // cell format refers to.
            return new Stylesheet(
                fonts,
                fills,
                borders,
                new CellStyleFormats(
                    new CellFormat()
                    {
                        NumberFormatId = 0,
                        FontId = 0,
                        FillId = 0,
                        BorderId = 0
                    }
                ),
                cellFormats
            );
        }
    }
}
