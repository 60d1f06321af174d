namespace EVRALIX.Enums;

/// <summary>
/// Default of a right for ordinary users.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class DefaultBooleanValueAttribute : Attribute
{
    public bool DefaultBooleanValue { get; }

    public DefaultBooleanValueAttribute(bool value)
    {
        DefaultBooleanValue = value;
    }
}
