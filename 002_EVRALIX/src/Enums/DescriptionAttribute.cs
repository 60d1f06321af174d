namespace EVRALIX.Enums;

/// <summary>
/// Longer description of an enum member.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class DescriptionAttribute : Attribute
{
    public string Description { get; }

    public DescriptionAttribute(string value)
    {
        Description = value;
    }
}
