/*
 * Selects whether the pass outcome or the fail outcomes are evaluated, each with a code string and
 * a display label.
 */
using EVRALIX.Enums;

namespace EVRALIX.Project.Tests
{
    public enum OutcomeEvaluationType : int
    {
        [StringValue("EvaluatePassOutcome")]
        [DisplayValue("Evaluate Pass Outcome")]
        EvaluatePassOutcome = 0,
        [StringValue("EvaluateFailOutcomes")]
        [DisplayValue("Evaluate Fail Outcomes")]
        EvaluateFailOutcomes = 1,
    }
}
