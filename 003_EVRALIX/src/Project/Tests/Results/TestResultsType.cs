/*
 * Lists the kinds of test results, each tagged with a short string value and a longer readable
 * description.
 */
using EVRALIX.Enums;

namespace EVRALIX.Project.Tests.Results
{
    /// <summary>
    /// The enum is backed by a byte, so any member added later must stay between 0 and 255.
    /// </summary>
    public enum TestResultsType : byte
    {
        /// <summary>
        /// Zero, the default value of an unset field of this type, maps to Unknown.
        /// </summary>
        [StringValue("Unknown")]
        [Description("Unknown")]
        Unknown = 0,

        [StringValue("EVRALIX")]
        [Description("EVRALIX Test Results")]
        EVRALIX = 1,

        [StringValue("FaultCodes")]
        [Description("Fault Codes")]
        FaultCodes = 2,

        [StringValue("ATML")]
        [Description("ATML Test Results (IEEE 1636.1-2013)")]
        Atml = 3,

        [StringValue("PDEL")]
        [Description("PDEL Test Results (IEEE 1545-1999)")]
        Pdel = 4,

        [StringValue("ProcedureEntry")]
        [Description("Procedure Entry Point using Fault Codes")]
        ProcedureEntry = 5,

        [StringValue("DataPacket")]
        [Description("Predefined Data Packet")]
        DataPacket = 6,
    }
}
