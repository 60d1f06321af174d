namespace EVRALIX.Enums;

/// <summary>
/// Count that an enum member stands for (for example the panels of a layout).
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class CountAttribute : Attribute
{
    public int Count { get; }

    public CountAttribute(int value)
    {
        Count = value;
    }
}
