using System;

namespace EVRALIX.Project.Tests;

public static class TestFilterMethodClass
{
    /// <summary>parse the xml title string into an enum value</summary>
    public static TestFilterMethod ParseString(string val)
    {
        foreach (TestFilterMethod e in Enum.GetValues(typeof(TestFilterMethod)))
        {
            if (e.ToXmlString().Equals(val))
            {
                return e;
            }
        }
        // Any input that matches no member's stored text, including null, falls back to running
        // all tests in sequence.
        return TestFilterMethod.AllTestsInSequence;
    }
}
