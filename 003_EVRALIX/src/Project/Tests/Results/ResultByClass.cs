/*
 * Maps stored text back to a ResultBy by comparing it with each member's ToXmlString; unmatched or
 * null text gives Unknown.
 */
using System;

namespace EVRALIX.Project.Tests.Results
{
    public class ResultByClass
    {
        public static ResultBy ParseString(string val)
        {
            foreach (ResultBy type in Enum.GetValues(typeof(ResultBy)))
            {
                if (type.ToXmlString().Equals(val))
                {
                    return type;
                }
            }

            return ResultBy.Unknown;
        }
    }
}
