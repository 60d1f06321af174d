/*
 * Converts text back into TestGroupUsage values by trying every enum member against its text form
 * from TestGroupUsageExtensions. Display and DiagML parsing compare the display attribute text,
 * and XML parsing compares the member name.
 */
using System;
using System.Linq.Expressions;
using EVRALIX.Project.Types;
using EVRALIX.Serialization;

namespace EVRALIX.Project.Tests
{
    public class TestGroupUsageClass
    {
        public static bool TryParseDisplayString(string s, out TestGroupUsage result)
        {
            // The match is exact and case-sensitive, and the first member in Enum.GetValues order
            // wins, so an empty string matches any member without a display attribute.
            foreach (TestGroupUsage tgu in Enum.GetValues(typeof(TestGroupUsage)))
            {
                if (tgu.ToDisplayString().Equals(s))
                {
                    result = tgu;
                    return true;
                }
            }
            // Even with no match, the out value is set to FaultDetectionAndIsolation, so callers
            // must check the return value.
            result = TestGroupUsage.FaultDetectionAndIsolation;
            return false;
        }

        public static bool TryParseDiagMLString(string s, out TestGroupUsage result)
        {
            foreach (TestGroupUsage tgu in Enum.GetValues(typeof(TestGroupUsage)))
            {
                if (tgu.ToDisplayString().Equals(s))
                {
                    result = tgu;
                    return true;
                }
            }
            result = TestGroupUsage.FaultDetectionAndIsolation;
            return false;
        }

        public static bool TryParseXmlString(string s, out TestGroupUsage result)
        {
            foreach (TestGroupUsage tgu in Enum.GetValues(typeof(TestGroupUsage)))
            {
                if (tgu.ToXmlString().Equals(s))
                {
                    result = tgu;
                    return true;
                }
            }
            result = TestGroupUsage.FaultDetectionAndIsolation;
            return false;
        }

    }
}
