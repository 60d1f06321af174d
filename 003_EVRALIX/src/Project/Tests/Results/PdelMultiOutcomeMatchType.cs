/*
 * Defines the two ways outcomes of a multi-outcome result can be matched, each tagged with a short
 * XML token and a readable description.
 */
using EVRALIX.Enums;

namespace EVRALIX.Project.Tests.Results
{
    public enum PdelMultiOutcomeMatchType
    {
        [StringValue("Enumeration")]
        [Description("Outcomes are selected from numeric value of outcome order as suffix of data name.")]
        EnumerationOfDataName = 0,

        [StringValue("ToDescription")]
        [Description("Outcomes are selected by matching the data description to the failure outcome.")]
        MatchOutcomeToDescription = 1,

    }
}
