/*
 * Wraps a private list of SelectionSet items that starts empty and that no member exposes.
 */
using EVRALIX.Xml;
using System.Collections.Generic;

namespace EVRALIX.Project.Subsets
{
    public class Subsets
    {
        private List<SelectionSet> _selectionSets = new();

        public Subsets()
        {
        }  
    }
}
