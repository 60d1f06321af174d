using System.Collections.Generic;

namespace EVRALIX.Project.Diagnostics
{
    /// <summary>
    /// Steps of one procedure that run the same test, and so share a result.
    /// </summary>
    public class EquivalentSteps : List<AbstractStep>, IComparable<EquivalentSteps>
    {
        /// <summary>
        /// Orders sets by the ID of their first step; empty sets go first.
        /// </summary>
        public int CompareTo(EquivalentSteps other)
        {
            int id = Count > 0 ? this[0].ID : int.MinValue;
            int otherID = other != null && other.Count > 0 ? other[0].ID : int.MinValue;
            return id.CompareTo(otherID);
        }
    }
}
