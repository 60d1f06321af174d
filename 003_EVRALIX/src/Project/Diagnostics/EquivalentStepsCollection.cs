using System.Collections.Generic;
using EVRALIX.Workbench;

namespace EVRALIX.Project.Diagnostics
{
    /// <summary>
    /// The sets of equivalent steps of a procedure.
    /// </summary>
    public class EquivalentStepsCollection : List<EquivalentSteps>
    {
        /// <summary>
        /// Starts a new set holding the given step and adds it to the collection.
        /// </summary>
        public EquivalentSteps AddNewEquivalentStep(AbstractStep step, WorkbenchDiagnostic diagnostic)
        {
            var steps = new EquivalentSteps { step };
            Add(steps);
            return steps;
        }
    }
}
