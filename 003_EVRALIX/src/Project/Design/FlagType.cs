/*
 * Encodes input and output direction as bit flags: Input and Output are separate bits, and
 * Bidirectional is their union, 1 | 2 = 3, so HasFlag(Input) and HasFlag(Output) both hold for it.
 */
using System;
using EVRALIX.Enums;

namespace EVRALIX.Project.Design
{
    /// <summary>
    /// Possible input/output types for ItemFlags.
    /// </summary>
    [Flags]
    public enum FlagType
    {
        [StringValue("Unknown")]
        Unknown = 0,
        [StringValue("Input")]
        Input = 1,
        [StringValue("Output")]
        Output = 2,
        [StringValue("Bidirectional")]
        Bidirectional = Input | Output
    }
}
