/*
 * Immutable pairing of a test outcome with a limit, a fail-on-true flag and a combine mode. All
 * values are set once in the constructor, since the setters are private.
 */
using EVRALIX.Project.Types;
namespace EVRALIX.Project.Tests.Implement
{
    public class TestOutcomeLimit
    {
        public TestOutcome Outcome { get; private set; }

        public Limit Limit { get; private set; }

        public bool FailOnTrue { get; private set; }

        public LimitCombine Combine { get; private set; }

        public TestOutcomeLimit(TestOutcome outcome, Limit limit, bool failOnTrue, LimitCombine combine)
        {
            Outcome = outcome;
            Limit = limit;
            FailOnTrue = failOnTrue;
            Combine = combine;
        }
    }
}
