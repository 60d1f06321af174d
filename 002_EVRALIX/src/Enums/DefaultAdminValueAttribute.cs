namespace EVRALIX.Enums;

/// <summary>
/// Default of a right for administrators.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class DefaultAdminValueAttribute : Attribute
{
    public bool DefaultAdminValue { get; }

    public DefaultAdminValueAttribute(bool value)
    {
        DefaultAdminValue = value;
    }
}
