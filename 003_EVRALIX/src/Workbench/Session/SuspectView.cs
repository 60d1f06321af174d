using EVRALIX.Project.Diagnostics;
using EVRALIX.Project.Views;

namespace EVRALIX.Workbench.Session
{
    /// <summary>
    /// A suspected connection, which side of the failure it is on, and the design views that
    /// show its item.
    /// </summary>
    public class SuspectView
    {
        public SuspectView(SuspectedConnection connection, bool upstream, List<ViewDetails> views)
        {
            Connection = connection;
            Upstream = upstream;
            Views = views;
        }

        public SuspectedConnection Connection { get; }

        public bool Upstream { get; }

        public List<ViewDetails> Views { get; }
    }
}
