/*
 * Maps stored text to a TestLimitType by comparing it with each member's ToXmlString; unmatched or
 * null text falls back to UpperAndLower.
 */
using System;

namespace EVRALIX.Project.Tests.Results
{
    public class TestLimitTypeClass
    {
        public static TestLimitType ParseString(string val)
        {
            foreach (TestLimitType type in Enum.GetValues(typeof(TestLimitType)))
            {
                if (type.ToXmlString().Equals(val))
                {
                    return type;
                }
            }

            return TestLimitType.UpperAndLower;
        }
    }
}
