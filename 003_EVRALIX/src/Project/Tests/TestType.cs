/*
 * Lists fourteen test kinds, each stored as a single byte and tagged with its XML string form.
 * Group and Hierarchical procedures carry a second type in ComplexTextType.
 */
using EVRALIX.Enums;

namespace EVRALIX.Project.Tests
{
    public enum TestType : byte
    {
        [StringValue("Unspecified")]
        Unspecified = 0,
        [StringValue("Operational")]
        Operational = 1,
        /// <summary>
        /// The XML form is hyphenated, unlike the member name.
        /// </summary>
        [StringValue("User-Initiated")]
        UserInitiated = 2,
        [StringValue("Probe")]
        Probe = 3,
        [StringValue("Signature")]
        Signature = 4,
        [StringValue("Inspection")]
        Inspection = 5,
        [StringValue("Hierarchical")]
        Hierarchical = 6,
        [StringValue("Group")]
        Group = 7,
        [StringValue("Effect")]
        Effect = 8,
        [StringValue("BIT")]
        BIT = 9,
        [StringValue("TemplateBased")]
        TemplateBased = 10,
        [StringValue("DiagnosticProc")]
        DiagnosticProc = 11,
        [StringValue("MultipleOutcome")]
        MultipleOutcome = 12,
        [StringValue("FaultTest")]
        FaultTest = 13,
    }
}
