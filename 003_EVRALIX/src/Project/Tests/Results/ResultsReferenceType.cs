using EVRALIX.Enums;

namespace EVRALIX.Project.Tests.Results
{
    /// <summary>
    /// The type of reference to a location.
    /// </summary>
    public enum ResultsReferenceType : byte
    {
        /// <summary>
        /// The test result is defined by the filename of a test result document.
        /// </summary>
        [StringValue("Filename")]
        [DisplayValue("Specified File")]
        Filename = 0,

        /// <summary>
        /// The test result is defined by the directory holding test result documents.
        /// </summary>
        [StringValue("Location")]
        [DisplayValue("Specified Directory")]
        Location = 1,
    }
}
