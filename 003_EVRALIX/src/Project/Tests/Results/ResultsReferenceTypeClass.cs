/*
 * Maps stored text to a ResultsReferenceType by matching each member's ToXmlString; unmatched or
 * null text falls back to Filename, indistinguishable from a real match.
 */
using System;

namespace EVRALIX.Project.Tests.Results
{
    public class ResultsReferenceTypeClass
    {
        public static ResultsReferenceType ParseString(string val)
        {
            foreach (ResultsReferenceType type in Enum.GetValues(typeof(ResultsReferenceType)))
            {
                if (type.ToXmlString().Equals(val))
                {
                    return type;
                }
            }

            return ResultsReferenceType.Filename;
        }
    }
}
