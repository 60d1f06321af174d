/*
 * Pairs a Result with an outcome ID string; both are set only by the constructor and exposed
 * read-only, so an instance never changes after creation.
 */
namespace EVRALIX.Project.Tests.Results
{
    /// <summary>
    /// Class to contain the Result and a OutcomeID
    /// </summary>
    public class ResultOutcome
    {
        private Result _result;
        private string _outcomeID;

        public Result Result
        {
            get { return _result; }
        }

        public string OutcomID
        {
            get { return _outcomeID; }
        }

        public ResultOutcome(Result result, string outcomeID)
        {
            _result = result;
            _outcomeID = outcomeID;
        }

    }
}
