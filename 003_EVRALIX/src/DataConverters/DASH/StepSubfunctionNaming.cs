using System.Linq;
using EVRALIX.Enums;

namespace EVRALIX.DataConverters.DASH
{
    /// <summary>
    /// An enumerated type for the step naming options.
    /// </summary>
    public enum StepSubfunctionNaming : byte
    {
        /// <summary>
        /// Create a subfunction using the step name.
        /// </summary>
        [StringValue("StepName"), DisplayValue("Step Name"), Description("Subfunction names are generated from the step name.")]
        StepName,

        /// <summary>
        /// Create a subfunction using a sequence.
        /// </summary>
        [StringValue("Sequence"), DisplayValue("Sequence"), Description("Subfunction names are generated from a sequence.")]
        Sequence
    }
}
