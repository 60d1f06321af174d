/*
 * Defines a byte-backed three-way choice, Never, Always or MultipleOnly (0, 1 and 2), each tagged
 * with a short StringValue and a longer Description text.
 */
using EVRALIX.Enums;

namespace EVRALIX.DataConverters.ATEasyCDN
{
    public enum RootFailuresCondition : byte
    {
        [StringValue("Never"), Description("Never Display")]
        Never,
        [StringValue("Always"), Description("Always Display")]
        Always,
        [StringValue("Multiple Only"), Description("When Item Has Multiple Failures")]
        MultipleOnly,
    }
}
