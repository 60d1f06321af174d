namespace EVRALIX.Enums;

/// <summary>
/// Grid heading of an enum member.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class GridTitleAttribute : Attribute
{
    public string GridTitle { get; }

    public GridTitleAttribute(string value)
    {
        GridTitle = value;
    }
}
