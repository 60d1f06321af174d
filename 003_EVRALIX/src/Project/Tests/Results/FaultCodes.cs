
/*
 * A results collection whose reference-based constructor marks its results as reported by fault
 * codes.
 */
namespace EVRALIX.Project.Tests.Results
{
    public class FaultCodes : TestResults
    {
        public FaultCodes(TestResultsReference reference, ProjectData? design) : base(reference, design)
        {
            ResultBy = ResultBy.FaultCodes;
        }

        public FaultCodes()
        {
        }
    }
}
