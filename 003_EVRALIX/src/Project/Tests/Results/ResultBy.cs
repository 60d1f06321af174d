using EVRALIX.Enums;
namespace EVRALIX.Project.Tests.Results
{
    /// <summary>
    /// This enumeration provides the source of the data how the test was selection.
    /// </summary>
    public enum ResultBy : byte
    {
        /// <summary>
        /// How a result was obtained. Note that the member Import is stored as "Imported", so the
        /// name and its text differ.
        /// </summary>
        [StringValue("Unknown")]
        [DisplayValue("Unknown")]
        Unknown = 0,

        [StringValue("Imported")]
        [DisplayValue("Imported")]
        Import = 1,

        [StringValue("ManualEntry")]
        [DisplayValue("Manual Entry")]
        ManualEntry = 2,

        [StringValue("Guided")]
        [DisplayValue("Guided")]
        Guided = 3,

        [StringValue("FaultCodes")]
        [DisplayValue("Fault Codes")]
        FaultCodes = 4,

        [StringValue("History")]
        [DisplayValue("History")]
        History = 5,
    }
}
