/*
 * Holds a parent function ID and a sorted list of child IDs, seeded with the first child.
 */
using EVRALIX.Collections;

namespace EVRALIX.Project.Design;
public class FunctionChildren
{
    public FunctionChildren(int parentID, int childID)
    {
        ParentID = parentID;
        Children = new SortedIntList(){childID};
    }
    public int ParentID { get; private set; }
    public SortedIntList Children { get; private set; }
}
