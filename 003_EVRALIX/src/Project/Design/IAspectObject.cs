using System.Collections.Generic;
using EVRALIX.AvaloniaTreeNodes;

namespace EVRALIX.Project.Design
{
    /// <summary>
    /// Contract for an object that owns a list of aspects and is tied to a project tree node. The
    /// tree node can be reassigned after the object is built.
    /// </summary>
    public interface IAspectObject
    {
        /// <summary>
        /// The name of the object
        /// </summary>
        string Name { get; }

        /// <summary>
        /// The object of the aspects.
        /// </summary>
        List<ItemAspect> Aspects { get; }

        /// <summary>
        /// The tree node associated with the object.
        /// </summary>
        ProjectTreeNode TreeNode { get; set; }
    }

}
