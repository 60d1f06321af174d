using EVRALIX.Project.Design;

namespace DesignViewer.ViewModels;

/// <summary>
/// One choice of object type in the batch changes list: a display name and the type it sets.
/// </summary>
public class ObjectTypeItem
{
    public string Name { get; }
    public ObjectType ObjectType { get; }

    public ObjectTypeItem(string name, ObjectType objectType)
    {
        Name = name;
        ObjectType = objectType;
    }

    /// <summary>The combo box shows the name.</summary>
    public override string ToString() => Name;
}
