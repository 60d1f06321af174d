/*
 * Lists three ways to choose among several result files, stored in a byte and numbered 0 to 2 in
 * declaration order; each member has a StringValue key and a Description text.
 */
using EVRALIX.Enums;

namespace EVRALIX.Project
{
    /// <summary>
    /// Enum for multiple file results selection types.
    /// </summary>
    public enum MultiFileResultsType : byte
    {
        [EVRALIX.Enums.StringValue("MostRecent")]
        [EVRALIX.Enums.Description("Load Only Most Recent")]
        MostRecent,
        [EVRALIX.Enums.StringValue("AllWithRequirements")]
        [EVRALIX.Enums.Description("Load All with Matching Requirements")]
        AllWithRequirements,
        [EVRALIX.Enums.StringValue("Prompt")]
        [EVRALIX.Enums.Description("Prompt to Load Matching Results")]
        Prompt
    }
}
