using EVRALIX.Enums;

namespace EVRALIX.DataConverters.DependencyMatrix
{
    /// <summary>
    /// An enumerated type for the symbol display types.
    /// </summary>
    public enum SymbolDisplayType : byte
    {
        /// <summary>
        /// Represents only detected symbols.
        /// </summary>
        [DisplayValue("Show Only Detected Symbols"), StringValue("OnlyDetected")] 
        ShowOnlyDetectedSymbols,

        /// <summary>
        /// Represents only proven symbols.
        /// </summary>
        [DisplayValue("Show Only Proven Symbols"), StringValue("OnlyProven")]
        ShowOnlyProvenSymbols,

        /// <summary>
        /// Represents both detected and proven symbols.
        /// </summary>
        [DisplayValue("Show Both Detected And Proven Symbols"), StringValue("Both")]
        ShowBothDetectedAndProvenSymbols
    }
}
