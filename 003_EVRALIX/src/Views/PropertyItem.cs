namespace EVRALIX.Views;

/// <summary>
/// One entry of the info panel's property list: a label and its value, the category it groups
/// under, and the text shown below the list when it is selected.
/// </summary>
public class PropertyItem
{
    public string DisplayName { get; set; } = string.Empty;
    public string DisplayValue { get; set; } = string.Empty;
    public string Category { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;

    /// <summary>
    /// Position within its category when the list is categorized.
    /// </summary>
    public int SortOrder { get; set; }
}
