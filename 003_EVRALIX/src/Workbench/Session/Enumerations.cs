using System;

namespace EVRALIX.Workbench.Session;

#region Enumerations

/// <summary>
/// Value indicating the different modes for independent procedure disabling
/// </summary>
public enum IndependentProcedureSelection
{
    /// <summary>
    /// Mode indicating that disabling shall be done automatically based on UUT information
    /// </summary>
    Automatic,

    /// <summary>
    /// Mode indicating manual selection of the procedures that must be disabled
    /// </summary>
    Manual
}

/// <summary>
/// Enumeration indicating which UUT property is to be displayed.
/// </summary>
public enum UUTDisplay
{
    None = 0, // All items are hidden

    /// <summary>
    /// These values are sequential, not single bits, and the enum has no Flags attribute. Combining
    /// them with | gives another member; for example, Model | Version is 3, which is UnitID.
    /// </summary>
    Model = 1,
    Version = 2,
    UnitID = 3,
    Location = 4,
    Comment = 5,

    All = 7
}

/// <summary>
/// Enumeration indicating which of the Technician properties are to
/// be included in the report.
/// </summary>
[Flags]
public enum TechnicianDisplay
{
    None = 0b000, // All items are hidden

    /// <summary>
    /// Each member is one bit, so they combine freely. Technician | ID is 0b101, and All is all
    /// three bits.
    /// </summary>
    Technician = 0b001,
    Position = 0b010,
    ID = 0b100,

    All = 0b111
}

#endregion
