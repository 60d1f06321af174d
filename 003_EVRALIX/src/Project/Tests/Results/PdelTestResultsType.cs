/*
 * Lists the three ways test results can be decided: by comparing measured values to limits, by an
 * attribute-defined data type, or by an extension data type.
 */
using EVRALIX.Enums;

namespace EVRALIX.Project.Tests.Results
{
    public enum PdelTestResultsType
    {
        [StringValue("MeasuredValues")]
        [Description("Test results are defined by comparing measured values to test limits.")]
        DefinedFromFromMeasureValues = 0,

        [StringValue("ByAttribute")]
        [Description("Test results are defined by checking data type defined by attribute.")]
        DefinedFromTestResultByAttribute = 1,

        [StringValue("ByExension")]
        [Description("Test results are defined by checking data type which is extension to test values data type.")]
        DefinedFromTestResultByExtension = 2,


    }
}
