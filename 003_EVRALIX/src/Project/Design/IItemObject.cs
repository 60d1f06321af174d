using System.Collections.Generic;
using EVRALIX.Project.IDs;
using EVRALIX.Project.Overlays;
using EVRALIX.Project.Scripting;
using EVRALIX.Project.Types;

namespace EVRALIX.Project.Design
{
    /// <summary>
    /// Brings together the ID, reference, scripting and aspect contracts. ID and Name are declared
    /// here again with setters, which hides the get-only versions. Code that holds an
    /// IReferenceObject therefore sees only the getters, and one implementing property satisfies
    /// all of them. Ports, Attributes, ParentItemObject and Classifications may be null, so callers
    /// check before use. IsAssembly is false for a component.
    /// </summary>
    public interface IItemObject : IID, IReferenceObject, IScriptedObject, IAspectObject
    {
        /// <summary>
        /// The deterministic ID for the object.
        /// </summary>
        int ID { get; set; }
        
         /// <summary>
         /// The auto-generated ID, that is, the ID from eXpress.
         /// </summary>
         int eXpressID { get; set; }

         /// <summary>
         /// The immediate parent of the object (e.g., component).
         /// </summary>
         int Parent_Item_ID { get; set; }

         /// <summary>
         /// The immediate parent of the object (either assembly or component).
         /// </summary>
         int Parent_Object_ID { get; set; }

        /// <summary>
        /// The name of the object.
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// A multi-line name of the object (may include '\n').
        /// </summary>
        string MultiLine_Name { get; set; }

        /// <summary>
        /// A reference to display/imports in the action editor and scripts.
        /// </summary>
        string ItemReference { get; }

        /// <summary>
        /// The version of the object.
        /// </summary>
        DiagMLVersion Version { get; set; }

        /// <summary>
        /// The appearance of the object.
        /// </summary>
        ObjectAppearance Appearance { get; set; }

        /// <summary>
        /// True if the item is an assembly, otherwise false if it is a component.
        /// </summary>
        bool IsAssembly { get; set; }

        /// <summary>
        /// True if the item is in scope, and otherwise false.
        /// </summary>
        bool InScope { get; set; }

        /// <summary>
        /// The ID that reflects the hierarchal structure of the object.
        /// </summary>
        int HierID { get; }

        /// <summary>
        /// The ports.
        /// </summary>
        SortedIIDList<Port>? Ports { get; set; }
        
        /// <summary>
        /// A description of the object (or multi-line description, describing expected behavior, etc.).
        /// </summary>
        string Description { get; set; }
        
        /// <summary>
        /// The immediate parent of the object.
        /// </summary>
        IItemObject? ParentItemObject { get; set; }
        
        /// <summary>
        /// The type of the object.
        /// </summary>
        ObjectType ObjectType { get; }

        /// <summary>
        /// The attributes of the object.
        /// </summary>
        AttributeCollection? Attributes { get; set; }

        /// <summary>
        /// The distribution factors of the object.
        /// </summary>
        Distribution Distribution { get; set; }
        
        /// <summary>
        /// The list of passive associations to the object.
        /// </summary>
        List<Association> Associations { get; }

        /// <summary>
        /// The list of object aspects that reflect the object.
        /// </summary>
        List<ItemAspect> Aspects { get; }
     
        /// <summary>
        /// The collection of instance classifications.
        /// </summary>
        ClassificationInstanceCollection? Classifications { get; }
    }

}
