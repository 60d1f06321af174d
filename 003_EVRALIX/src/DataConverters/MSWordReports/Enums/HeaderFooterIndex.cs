using EVRALIX.Enums;

namespace EVRALIX.DataConverters.MSWordReports.Enums
{
    /// <summary>
    /// Enum containing the indices for the various header and footers.
    /// </summary>
    public enum HeaderFooterIndex
    {
        /// <summary>
        /// Numbering starts at 1, so default(HeaderFooterIndex), which is 0, matches no member.
        /// </summary>
        [StringValue("Primary")]
        [DisplayValue("Primary")]
        HeaderFooterPrimary = 1,
        [StringValue("FirstPage")]
        [DisplayValue("First Page")]
        HeaderFooterFirstPage = 2,
        [StringValue("EvenPages")]
        [DisplayValue("Even Pages")]
        HeaderFooterEvenPages = 3

    }
}
