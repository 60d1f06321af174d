/*
 * Lists the kinds of entity a reference can point to. Each named kind is its own bit, so one
 * ushort value can combine several kinds, and Unknown (0) sets none.
 */
using System;
using EVRALIX.Enums;

namespace EVRALIX.Project.Types
{
    /// <summary>
    /// The type of entity that is referenced.
    /// </summary>
    [Flags]
    public enum EntityType : ushort
    {
        /// <summary>
        /// Zero, so a value with no bits set reads as Unknown.
        /// </summary>
        [StringValue("Unknown")]
        Unknown         = 0x0000,

        [StringValue("Item")]
        Item            =     0x0001,

        [StringValue("Function")]
        Function        =     0x0002,

        [StringValue("FailureMode")]
        FailureMode     =     0x0004,

        [StringValue("TestProcedure")]
        TestProcedure   =     0x0008,

        [StringValue("Test")]
        Test            =     0x0010,

        [StringValue("TestGroup")]
        TestGroup       =     0x0020,

        [StringValue("Maintenance")]
        Maintenance     =     0x0040,

        [StringValue("Design")]
        Design          =     0x0080,
    }
}
