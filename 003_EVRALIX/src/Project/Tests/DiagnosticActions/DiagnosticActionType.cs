/*
 * Int enum of diagnostic actions with fixed values 0 to 3; the default 0 is ReduceSuspectSet,
 * while DoNothing is 3.
 */
using EVRALIX.Enums;

namespace EVRALIX.Project.Tests.DiagnosticActions
{
    public enum DiagnosticActionType : int
    {
        [StringValue("ReduceSuspectSet")]
        ReduceSuspectSet = 0,
        [StringValue("ReplaceSuspectSet")]
        ReplaceSuspectSet = 1,
        [StringValue("AdjustProbabilities")]
        AdjustProbabilities = 2,
        [StringValue("DoNothing")]
        DoNothing = 3,
    }
}
