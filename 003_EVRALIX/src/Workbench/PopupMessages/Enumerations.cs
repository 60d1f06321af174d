using EVRALIX.Enums;

namespace EVRALIX.Workbench.PopupMessages;

#region Enumerations

/// <summary>
/// Enumeration indicating whether the popup message should be added to
/// the selected view or to the related views that contain the item this
/// message is meant to be shown during.
/// </summary>
public enum MessageViewOption
{
    /// <summary>
    /// DoNotAdd is 0, so it is the value of an unset MessageViewOption.
    /// </summary>
    DoNotAdd,
    AddToRelatedViews,
    AddToSelectedView
}

/// <summary>
/// Enumeration indicating whether to use the "Selected Message Set" or
/// to ignore the selection when the popup message is created and instead
/// let the system figure out where it should be added.
/// </summary>
public enum MessageSetSelection
{
    /// <summary>
    /// AddToSelectedMessageSet is 0, so it is the value of an unset MessageSetSelection.
    /// </summary>
    AddToSelectedMessageSet,
    AddToSameNameMessageSet
}

public enum MessageOptionType
{
    Tests,
    FaultGroups
}

/// <summary>
/// Enumeration indicating which text will be used as the labeled
/// text below the image and embedded into the report for each
/// associated item (Test/Fault Group) added to the popup message set.
/// </summary>
public enum MessageTextSource
{
    // Name: The name of the item will be used as the identifier in the
    // report wherever each item is displayed within a table
    Name,

    // Description: The description of the item will be used as the 
    // identifier in the report wherever each item is displayed within a
    // table.
    Description,

    // Attribute: The value of the selected attribute of the item
    // will be used as the identifier in the report wherever each item
    // is displayed within a table.
    Attribute
}

/// <summary>
/// Enumeration of icon images that can be shown with a popup message.
/// </summary>
public enum MessageIcon
{
    /// <summary>
    /// Value indicating that no icon is selected and the image should not
    /// be drawn.
    /// </summary>
    [StringValue("None"), DisplayValue("None"), Index(-1)]
    None,

    /// <summary>
    /// Value indicating that a custom icon image is to be used, which will
    /// be obtained from a user file.
    /// </summary>
    [StringValue("Custom"), DisplayValue("Custom Icon"), Index(-1)]
    Custom,

    // Standard Icons
    [StringValue("Information"), DisplayValue("Information Icon"), Index(0)]
    Information,

    [StringValue("Important"), DisplayValue("Important Icon"), Index(1)]
    Important,

    [StringValue("Error"), DisplayValue("Error Icon"), Index(2)]
    Error,

    [StringValue("Caution"), DisplayValue("Caution"), Index(3)]
    Caution,

    /// <summary>
    /// Repair is pinned to 20, so Repair, Gear, Check and Cancel are 20 to 23. Inserting a member
    /// above it does not shift these values, but inserting one between None and Caution shifts
    /// those (None 0 to Caution 5).
    /// </summary>
    [StringValue("Repair"), DisplayValue("Repair Icon"), Index(4)]
    Repair = 20,

    [StringValue("Gear"), DisplayValue("Gear Icon"), Index(5)]
    Gear,

    /// <summary>
    /// The Index order differs from the declared order. Check and Cancel take 17 and 18, after the
    /// warning icons' 6 to 16.
    /// </summary>
    [StringValue("Check"), DisplayValue("Check Icon"), Index(17)]
    Check,

    [StringValue("Cancel"), DisplayValue("Cancel Icon"), Index(18)]
    Cancel,

    // Warning Icons
    [StringValue("ElectricalShock"), DisplayValue("Electrical Shock Icon"), Index(6)]
    ElectricalShock = 100,

    /// <summary>
    /// Warning icons run on from ElectricalShock = 100. ElectricalDanger is 101 and Biohazard is
    /// 110, so adding a standard icon never changes them.
    /// </summary>
    [StringValue("ElectricalDanger"), DisplayValue("Electrical Danger Icon"), Index(7)]
    ElectricalDanger,

    [StringValue("Irritant"), DisplayValue("Irritant Icon"), Index(8)]
    Irritant,

    [StringValue("CorrosionHazard"), DisplayValue("Corrosion Hazard Icon"), Index(9)]
    CorrosionHazard,

    [StringValue("CrushingHazard"), DisplayValue("Crushing Hazard Icon"), Index(10)]
    CrushingHazard,

    [StringValue("HotSurface"), DisplayValue("Hot Surface Icon"), Index(11)]
    HotSurface,

    [StringValue("Flammable"), DisplayValue("Flammable Icon"), Index(12)]
    Flammable,

    [StringValue("IonizingRadiation"), DisplayValue("Ionizing Radiation Icon"), Index(13)]
    IonizingRadiation,

    [StringValue("Laser"), DisplayValue("Laser Icon"), Index(14)]
    Laser,

    [StringValue("Toxic"), DisplayValue("Toxic Icon"), Index(15)]
    Toxic,

    [StringValue("Biohazard"), DisplayValue("Biohazard Icon"), Index(16)]
    Biohazard,
}

#endregion
