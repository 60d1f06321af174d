namespace EVRALIX.Common
{
    /// <summary>
    /// The kind of editor a property's EditorAttribute names for controls that edit a single
    /// value in place (such as a toggle switch for a flag).
    /// </summary>
    public abstract class ValueEditor
    {
    }
}
