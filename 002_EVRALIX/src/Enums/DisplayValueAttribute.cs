namespace EVRALIX.Enums;

/// <summary>
/// Text shown to the user for an enum member.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class DisplayValueAttribute : Attribute
{
    public string DisplayValue { get; }

    public DisplayValueAttribute(string value)
    {
        DisplayValue = value;
    }
}
