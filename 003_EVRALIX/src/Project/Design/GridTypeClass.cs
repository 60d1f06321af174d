/*
 * Turns XML text back into a GridType, falling back to None when nothing matches.
 */
namespace EVRALIX.Project.Design;
public class GridTypeClass
{
    public static GridType ParseString(string val)
    {
        foreach(GridType b in Enum.GetValues(typeof(GridType)))
            if(b.ToXmlString().Equals(val))
                return b;
        return GridType.None;
    }
}
