using EVRALIX.Enums;

namespace EVRALIX.DataConverters.DASH
{
    /// <summary>
    /// An enumerated type for the modify action.
    /// </summary>
    public enum ModifyAction : byte
    {
        /// <summary>
        /// The modify action is not specified.
        /// </summary>
        [StringValue("NotSpecified"), DisplayValueAttribute("Not Specified"), Description("The modify action has not been specified.")]
        NotSpecified,

        /// <summary>
        /// Modify append.
        /// </summary>
        [StringValue("APPEND"), DisplayValueAttribute("APPEND"), Description("Append the detail text to the specified type.")]
        APPEND,

        /// <summary>
        /// Modify replace.
        /// </summary>
        [StringValue("REPLACE"), DisplayValueAttribute("REPLACE"), Description("Replace all of the detail text for the specified type.")]
        REPLACE,

        /// <summary>
        /// Modify clear.
        /// </summary>
        [StringValue("CLEAR"), DisplayValueAttribute("CLEAR"), Description("Clear all of the detail text for the specified type.")]
        CLEAR,

        /// <summary>
        /// Modify clear all.
        /// </summary>
        [StringValue("CLEAR ALL"), DisplayValueAttribute("CLEAR ALL"), Description("Clears all of the detail text for all fault detail categories.")]
        CLEAR_ALL
    }
}
