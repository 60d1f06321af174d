/*
 * Byte enum of test group purposes with fixed values 0 to 6; members carry only a DisplayValue
 * label, with no StringValue key, and 0 means detection and isolation together.
 */
using EVRALIX.Enums;

namespace EVRALIX.Project.Tests
{
    public enum TestGroupUsage : byte
    {
        [DisplayValue("Fault Detection and Isolation")]
        FaultDetectionAndIsolation = 0,
        [DisplayValue("Fault Detection only")]
        FaultDetectionOnly = 1,
        [DisplayValue("Fault Isolation only")]
        FaultIsolationOnly = 2,
        [DisplayValue("Prognostics only")]
        PrognosticsOnly = 3,
        [DisplayValue("Template-based Fault Detection")]
        TemplateBasedFaultDetection = 4,
        [DisplayValue("Explicit Inferences")]
        ExplicitInferences = 5,
        [DisplayValue("Other")]
        Other = 6,
    }
}
