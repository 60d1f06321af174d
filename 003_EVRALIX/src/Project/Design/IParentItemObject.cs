namespace EVRALIX.Project.Design
{
    /// <summary>
    /// Common interface for repair items, root failures, and maintenance actions that have both a parent (an ancestral
    /// item) and that parent may be a parent of the parent.
    /// </summary>
    public interface IParentItemObject
    {
        /// <summary>
        /// The parent item (which will have its own name, item annotations, etc).
        /// </summary>
        IItemObject? ParentItemObject { get; set; }
    }
}
