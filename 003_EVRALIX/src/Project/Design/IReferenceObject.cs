using System.Collections.Generic;
using EVRALIX.Project.Overlays;

namespace EVRALIX.Project.Design
{
    /// <summary>
    /// The read-only view of an object, used where it is only referenced, such as in drag and drop.
    /// Every member is get-only.
    /// </summary>
    public interface IReferenceObject
    {
        /// <summary>
        /// The ID of the object.
        /// </summary>
        int ID { get; }
        
        /// <summary>
        /// The common name.
        /// </summary>
        string Name { get; }
        
        /// <summary>
        /// The description of the object.
        /// </summary>
        string Description { get; }

        /// <summary>
        /// The associations.
        /// </summary>
        List<Association> Associations { get; }
        
        /// <summary>
        /// True if the object is an assembly, otherwise the object is not an assembly.
        /// </summary>
        bool IsAssembly { get; }
    }

    /// <summary>
    /// Enum identifying the object class passed along in the DragAndDropToObject calls.
    /// </summary>
    public enum ItemReferenceType
    {
        /// <summary>
        /// Unknown is 0, so an unset reference type reads as Unknown.
        /// </summary>
        Unknown,
        Item,
        ItemObject,
        ItemAspect
    }
}
