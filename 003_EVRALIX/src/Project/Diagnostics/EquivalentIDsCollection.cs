using System.Collections.Generic;

namespace EVRALIX.Project.Diagnostics
{
    /// <summary>
    /// Steps grouped by a shared ID, kept in ascending ID order for binary search.
    /// </summary>
    public class EquivalentIDsCollection
    {
        readonly List<EquivalentIDs> list = new List<EquivalentIDs>();

        int LowerBound(int id)
        {
            int first = 0, max = list.Count;
            while (first < max)
            {
                int middle = first + ((max - first) / 2);
                if (list[middle].ID < id)
                    first = middle + 1;
                else
                    max = middle;
            }
            return first;
        }

        /// <summary>
        /// Adds the step to the set for the ID, creating the set the first time.
        /// </summary>
        public void AddEquivalentStep(int id, DiagnosticStep step)
        {
            int i = LowerBound(id);
            if (i == list.Count || list[i].ID != id)
                list.Insert(i, new EquivalentIDs(id));
            list[i].EquivalentSteps.Add(step);
        }

        public EquivalentIDs? Find(int id)
        {
            int i = LowerBound(id);
            return i < list.Count && list[i].ID == id ? list[i] : null;
        }
    }
}
