namespace EVRALIX.Project.Types
{
    /// <summary>
    /// The interface IAttr is used to manage the set of attributes for an element of the design.
    /// </summary>
    public interface IAttr
    {
        /// <summary>
        /// The attribute set that belongs to the element.
        /// </summary>
        AttributeCollection Attributes { get; }
    }
}
