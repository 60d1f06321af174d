using EVRALIX.Project.Scripting;
using EVRALIX.Project.Tests;

namespace EVRALIX.Project.Diagnostics
{
    /// <summary>
    /// The procedure a dynamic (reasoner-driven) session runs: one test step for each test of the
    /// design, with the step ID equal to the test ID, taken in whatever order the engine chooses.
    /// </summary>
    public class DynamicProcedure : ITroubleshootingProcedure
    {
        /// <summary>
        /// A dynamic procedure has no single test of its own.
        /// </summary>
        public override int TestID { get; internal set; } = -1;

        /// <summary>
        /// A dynamic procedure always covers the entire design.
        /// </summary>
        public string ScopeName => "<Entire Design>";

        public DynamicProcedure(ProjectData design)
        {
            Name = "Dynamic Procedure";
            DiagnosticSteps = new DiagnosticStepCollection();
            Scripts = new ScriptedObjectObjectScriptCollection();
            foreach (Test test in design.Tests)
                DiagnosticSteps.Add(DiagnosticStep.CreateTestStep(test.ID, test.Name, test));
        }

        public override void Dispose(bool disposing)
        {
            if (disposing)
                DiagnosticSteps.Dispose();
            base.Dispose(disposing);
        }
    }
}
