/*
 * Lists the kinds of change a reference can go through, and declares the delegate type that
 * handlers of those change notices must match.
 */
using System;

namespace EVRALIX.Project.References
{
    public enum ReferenceChangeType {
        Name,
        File,
        Type,
        Added,
        Removed,
        AddDesignLink,
        RemoveDesignLink,
    };
    
    public delegate void ReferenceChangedHandler(Object sender, ReferenceChangedArgs e);
}
