/*
 * Classifies outcomes as unknown, sequence, on-demand reversible, on-demand fixed or health
 * monitoring, each with a short XML code and a longer display description.
 */
using EVRALIX.Enums;

namespace EVRALIX.Project.Tests.Results
{
    public enum OutcomeType : byte
    {
        [StringValue("Unknown")]
        [Description("Unknown")]
        Unknown = 0,

        [StringValue("Sequence")]
        [Description("Sequence Outcome")]
        Sequence = 1,

        [StringValue("ODR")]
        [Description("On Demand Reversable")]
        ODR = 2,

        [StringValue("ODF")]
        [Description("On Demand Fixed")]
        ODF = 3,

        [StringValue("HM")]
        [Description("Health Monitoring")]
        HM = 4,
    }
}
