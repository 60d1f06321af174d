using System.Collections.Generic;

namespace EVRALIX.Project.Tests.Results
{
    /// <summary>
    /// The tests that one results key matches.
    /// </summary>
    public class TestMatches : List<Test>
    {
    }
}
