using EVRALIX.Enums;
using EVRALIX.Workbench;

namespace EVRALIX.Project.Types.Prerequisites
{
    /// <summary>
    /// Defines the scope of item to check when defining test, function, or failure mode prerequisites.
    /// </summary>
    public enum PrequisiteScope : byte
    {
        /// <summary>
        /// All tests are checked to see if prerequisite is passes.
        /// </summary>
        [StringValue("All Tests")]
        AllTests = 0,

        /// <summary>
        /// Any test that satisfies the prerequisites allows the test to pass.
        /// </summary>
        [StringValue("Any Test")]
        AnyTest = 1,
    }

}
