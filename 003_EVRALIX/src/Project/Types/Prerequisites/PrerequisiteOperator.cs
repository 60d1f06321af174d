using EVRALIX.Enums;

namespace EVRALIX.Project.Types.Prerequisites
{
    /// <summary>
    /// A prerequisite operator combines a logical operator to a set of prerequisites.
    /// </summary>
    public enum PrerequisiteOperator : byte
    {
        /// <summary>
        /// Joins the results of the child prerequisites. NAND and NOR negate AND and OR.
        /// </summary>
        [StringValue("AND")]
        AND = 0,

        [StringValue("OR")]
        OR = 1,

        [StringValue("NAND")]
        NAND = 2,

        [StringValue("NOR")]
        NOR = 3,
    }
}
