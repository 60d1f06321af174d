/*
 * Builds diagnostic procedures in memory and checks three things: how a diagnosis applies test
 * results, how it reports item statuses gathered by independent diagnoses, and how the procedure
 * collection keeps finding procedures by ID after one is replaced by index. Procedures are
 * attached to a strategy read from an empty DiagnosticStrategy element, with the reader's Parent
 * set to a design that holds the test.
 */
using EVRALIX.Project;
using EVRALIX.Project.Diagnostics;
using EVRALIX.Project.Tests;
using EVRALIX.Project.Tests.Results;
using EVRALIX.Workbench.Session;
using EVRALIX.Xml;
using System.Xml;
using Xunit;
using TestResult = EVRALIX.Project.Tests.Results.TestResult;

namespace DesignViewer.Tests.Project;

public class DiagnosticProcedureDiagnosisTests
{
    [Fact]
    public void FailOutcomeMatchingNoBranchStopsAtTheFailedStep()
    {
        var pressure = new Test(true) { ID = 5, Name = "Pressure test" };
        DiagnosticStep start = DiagnosticStep.CreateTestStep(1, "Check pressure", pressure);
        DiagnosticStep leak = DiagnosticStep.CreateTestStep(2, "Check seals", new Test(true) { ID = 6, Name = "Seal test" });
        DiagnosticStep blocked = DiagnosticStep.CreateTestStep(3, "Check filter", new Test(true) { ID = 7, Name = "Filter test" });
        // The two fail branches are told apart by these outcome IDs; the failing result below
        // reports "Noise", which matches neither.
        leak.PriorStepOutcomeID = "Leak";
        blocked.PriorStepOutcomeID = "Blocked";
        start.NextFailSteps.Add(leak);
        start.NextFailSteps.Add(blocked);
        var procedure = new DiagnosticProcedure();
        procedure.DiagnosticSteps.Add(start);
        procedure.DiagnosticSteps.Add(leak);
        procedure.DiagnosticSteps.Add(blocked);
        PlaceInStrategy(procedure, pressure);
        var results = new TestResults();
        results.AddTestResult(new TestResult(pressure, ResultBy.ManualEntry, Result.Fail, DateTime.Now, DateTime.Now, string.Empty, "Noise", default));

        var diagnosis = new DiagnosticProcedureDiagnosis(procedure, new WorkbenchSession());
        // Applying runs on a worker task and is awaited for five seconds, so an apply call that
        // never returns fails the test instead of hanging the run.
        Task apply = Task.Run(() => diagnosis.ApplyTestResults2(results));

        Assert.True(apply.Wait(TimeSpan.FromSeconds(5)), "applying the results did not finish");
        // With no branch chosen, the diagnosis stays on the step whose test failed.
        Assert.Same(start, diagnosis.CurrentStep);
    }

    [Fact]
    public void ItemStatusesListCarriesEachIndependentDiagnosisStatuses()
    {
        var pressure = new Test(true) { ID = 5, Name = "Pressure test" };
        DiagnosticStep start = DiagnosticStep.CreateTestStep(1, "Check pressure", pressure);
        var procedure = new DiagnosticProcedure();
        procedure.DiagnosticSteps.Add(start);
        PlaceInStrategy(procedure, pressure);
        var session = new WorkbenchSession();
        var diagnosis = new DiagnosticProcedureDiagnosis(procedure, session);
        // The status added to the independent diagnosis must show up in the list the owning
        // diagnosis returns.
        IndependentProcedureDiagnosis independent = diagnosis.IndependentDiagnosis.AddAsRequired(start, diagnosis, new TestResults(), session);
        independent.ItemStatuses.AdjustLists(new ItemStatusData { ItemStatuses = { new ItemStatus { Item_ID = 9, Status = Status.Good } } });

        ItemStatuses statuses = Assert.Single(diagnosis.GetItemStatusesList()!);

        Assert.Equal(new[] { 9 }, statuses.Good);
    }

    [Fact]
    public void SecondarySuspectStepDataFillsTheSecondarySuspectList()
    {
        var statuses = new ItemStatuses();

        statuses.AdjustLists(new ItemStatusData { ItemStatuses = { new ItemStatus { Item_ID = 9, Status = Status.SecondarySuspect } } });

        Assert.Equal(new[] { 9 }, statuses.SecondarySuspect);
    }

    [Fact]
    public void ProcedureSetByIndexIsFoundByItsID()
    {
        // ID has an internal setter, so the procedures are numbered through reflection.
        static DiagnosticProcedure WithID(int id)
        {
            var procedure = new DiagnosticProcedure();
            typeof(ITroubleshootingProcedure).GetProperty(nameof(ITroubleshootingProcedure.ID))!.SetValue(procedure, id);
            return procedure;
        }
        var procedures = new DiagnosticProcedureCollection();
        procedures.Add(WithID(1));
        procedures.Add(WithID(2));
        procedures.Add(WithID(3));
        DiagnosticProcedure replacement = WithID(5);

        // Writing through the indexer must keep Find working for the new ID. The enumeration then
        // yields 2, 3, 5, so procedure 1 is gone and the replacement comes last.
        procedures[0] = replacement;

        Assert.Same(replacement, procedures.Find(5));
        Assert.Equal(new[] { 2, 3, 5 }, procedures.Select(p => p.ID));
    }

    private static void PlaceInStrategy(DiagnosticProcedure procedure, Test test)
    {
        var design = new ProjectData();
        design.Tests.Add(test);
        // The empty element gives a strategy to which the procedure is then added and linked back
        // through ParentStrategy.
        using var reader = new MlReader(XmlReader.Create(new StringReader("<DiagnosticStrategy/>"))) { Parent = design };
        var strategy = reader.ReadClassData<DiagnosticStrategy>("DiagnosticStrategy");
        strategy.PrimaryProcedures.Add(procedure);
        procedure.ParentStrategy = strategy;
    }
}
