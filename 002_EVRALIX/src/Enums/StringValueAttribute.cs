namespace EVRALIX.Enums;

/// <summary>
/// Stored text of an enum member, read back by the enum's helpers (attributes[0].StringValue).
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class StringValueAttribute : Attribute
{
    public string StringValue { get; }

    public StringValueAttribute(string value)
    {
        StringValue = value;
    }
}
