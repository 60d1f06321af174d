/*
 * Holds one bucket of fault groups that share a hash code. Enumerating the bucket walks its
 * FaultGroups list in the order the groups were added.
 */
using System.Collections;
using EVRALIX.Project.Maintenance;

namespace EVRALIX.Workbench
{
    /// <summary>
    /// The fault groups that share one FaultGroupHashCode.
    /// </summary>
    public class FaultGroupHashList : IEnumerable<FaultGroup>
    {
        public FaultGroupHashList(int hashCode)
        {
            HashCode = hashCode;
        }

        /// <summary>
        /// Set only by the constructor, so a bucket keeps its place in a list sorted by hash code.
        /// </summary>
        public int HashCode { get; }

        public List<FaultGroup> FaultGroups { get; } = new List<FaultGroup>();

        public IEnumerator<FaultGroup> GetEnumerator() => FaultGroups.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => FaultGroups.GetEnumerator();
    }
}
