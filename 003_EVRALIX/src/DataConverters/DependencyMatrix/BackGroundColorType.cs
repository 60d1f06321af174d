using EVRALIX.Enums;

namespace EVRALIX.DataConverters.DependencyMatrix
{
    /// <summary>
    /// An enumerated type for the background color types.
    /// </summary>
    public enum BackGroundColorType : byte
    {
        /// <summary>
        /// Represents a background with no indication.
        /// </summary>
        [DisplayValue("No Indication"), StringValue("NoIndication")]
        NoIndication,

        /// <summary>
        /// Represents a background indicating a detected fault.
        /// </summary>
        [DisplayValue("Indicates Fault Detected"), StringValue("IndicatesFaultDetected")]
        IndicatesFaultDetected,

        /// <summary>
        /// Represents a background indicating a proven fault.
        /// </summary>
        [DisplayValue("Indicates Fault Proven"), StringValue("IndicatesFaultProven")]
        IndicatesFaultProven
    }
}
