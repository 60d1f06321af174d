namespace EVRALIX.DataConverters.MSWordReports.Enums
{
    /// <summary>
    /// Enum for the allowable paper trays.
    /// </summary>
    public enum PaperTray
    {
        /// <summary>
        /// Use the default bin for the printer.
        /// </summary>
        PrinterDefaultBin = 0,

        /// <summary>
        /// Use the upper bin for the printer.
        /// </summary>
        PrinterUpperBin = 1,

        /// <summary>
        /// Use the only bin for the printer.
        /// </summary>
        PrinterOnlyBin = 1,

        /// <summary>
        /// Use the lower bin for the printer.
        /// </summary>
        PrinterLowerBin = 2,

        /// <summary>
        /// Use the middle bin for the printer.
        /// </summary>
        PrinterMiddleBin = 3,

        /// <summary>
        /// Use the manual feed for the printer.
        /// </summary>
        PrinterManualFeed = 4,

        /// <summary>
        /// Use the envelope feed for the printer.
        /// </summary>
        PrinterEnvelopeFeed = 5,

        /// <summary>
        /// Use the manual envelope feed for the printer.
        /// </summary>
        PrinterManualEnvelopeFeed = 6,

        /// <summary>
        /// Use the automatic sheet feed for the printer.
        /// </summary>
        PrinterAutomaticSheetFeed = 7,

        /// <summary>
        /// Use the tractor feed for the printer.
        /// </summary>
        PrinterTractorFeed = 8,

        /// <summary>
        /// Use the small format bin for the printer.
        /// </summary>
        PrinterSmallFormatBin = 9,

        /// <summary>
        /// Use the large format bin for the printer.
        /// </summary>
        PrinterLargeFormatBin = 10,

        /// <summary>
        /// Use the large capacity bin for the printer.
        /// </summary>
        PrinterLargeCapacityBin = 11,

        /// <summary>
        /// Use the paper cassette for the printer.
        /// </summary>
        PrinterPaperCassette = 14,

        /// <summary>
        /// Use the form source for the printer.
        /// </summary>
        PrinterFormSource = 15
    }  // end  public enum PaperTray
}
