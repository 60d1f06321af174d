using System.ComponentModel;

namespace FlexNet;

/// <summary>
/// How a licence in trusted storage was fulfilled, as the native library numbers it (0 to 7);
/// the descriptions are printed by ProductLicenseSpecification.ToString.
/// </summary>
public enum FulfillmentTypes : uint
{
    [Description("Unknown")]
    unknown,
    [Description("Trial")]
    trial,
    [Description("Emergency")]
    emergency,
    [Description("Activation")]
    activation,
    [Description("Short code")]
    shortCode,
    [Description("Repair")]
    repair,
    [Description("Publisher error")]
    publisherError,
    [Description("Local")]
    local
}
