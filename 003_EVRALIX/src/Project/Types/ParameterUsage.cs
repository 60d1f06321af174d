using EVRALIX.Enums;

namespace EVRALIX.Project.Types
{
    /// <summary>
    /// The ParameterUsage identifies what a parameter is used to indicate.
    /// </summary>
    public enum ParameterUsage : byte
    {
        /// <summary>
        /// The direction of a parameter. The stored text "In_Out" differs from the member name
        /// InOut.
        /// </summary>
        [StringValue("In")]
        [DisplayValue("In")]
        In = 0,

        [StringValue("Out")]
        [DisplayValue("Out")]
        Out = 1,

        [StringValue("In_Out")]
        [DisplayValue("In/Out")]
        InOut = 2,
    }

}
