/*
 * Records a place where a fault group occurs, as a strategy, procedure and step, and collects such
 * places in a list that drops repeats. Add is the only way into the collection. Two locations
 * count as the same when their DiagnosticStep values compare equal with ==, whatever their
 * strategy or procedure. The earliest one added is kept.
 */
using EVRALIX.Project.Diagnostics;
using System.Collections.Generic;

namespace EVRALIX.Project.Maintenance
{
    public class FaultGroupLocation
    {
        public DiagnosticStrategy DiagnosticStrategy { get; private set; }
        public DiagnosticProcedure DiagnosticProcedure { get; private set; }
        public DiagnosticStep DiagnosticStep { get; private set; }
        public FaultGroupLocation(DiagnosticStrategy diagnosticStrategy, DiagnosticProcedure diagnosticProcedure, DiagnosticStep diagnosticStep)
        {
            DiagnosticStrategy = diagnosticStrategy;
            DiagnosticProcedure = diagnosticProcedure;
            DiagnosticStep = diagnosticStep;
        }
        public string Name
        {
            get 
            {
                // For procedure "P1" and step "S3" this gives "P1::S3"; the strategy is not part
                // of the name.
                return DiagnosticProcedure.Name + "::" + DiagnosticStep.Name;
            }
        }
    }

    public class FaultGroupLocationCollection : IEnumerable<FaultGroupLocation>
    {
        List<FaultGroupLocation> _list;
        public bool HasLocations => _list.Count > 0;
        public FaultGroupLocationCollection()
        {
            _list = new List<FaultGroupLocation>();
        }
        /// <summary>
        /// Follows List indexing, so an index outside 0 to Count-1 throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public FaultGroupLocation this[int index] => _list[index];

        public int Count => _list.Count;

        public void Add(FaultGroupLocation location)
        {
            // A null location is ignored silently rather than rejected.
            if (location == null)
                return;

            // A linear scan, so each Add costs time in proportion to the current Count.
            foreach (FaultGroupLocation loc in _list)
            {
                if (loc.DiagnosticStep == location.DiagnosticStep)
                    return;
            }
            // Items stay in the order they were first added, and enumeration follows that order.
            _list.Add(location);
        }

        public IEnumerator<FaultGroupLocation> GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _list.GetEnumerator();
        }
    }
}
