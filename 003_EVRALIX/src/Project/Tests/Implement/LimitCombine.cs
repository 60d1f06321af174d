/*
 * Int enum for joining limits; Unspecified is 0, AND 1, OR 2.
 */
using EVRALIX.Enums;

namespace EVRALIX.Project.Tests.Implement
{
    public enum LimitCombine : int
    {
        [StringValue("Unspecified")]
        [DisplayValue("<Unspecified>")]
        Unspecified = 0,
        [StringValue("AND")]
        [DisplayValue("AND")]
        AND = 1,
        /// <summary>
        /// The member is named ORLT, but its StringValue and DisplayValue are both OR.
        /// </summary>
        [StringValue("OR")]
        [DisplayValue("OR")]
        ORLT = 2,
    }
}
