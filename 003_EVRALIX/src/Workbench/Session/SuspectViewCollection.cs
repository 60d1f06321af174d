using EVRALIX.Project.Design;
using EVRALIX.Project.Diagnostics;
using EVRALIX.Project.Views;

namespace EVRALIX.Workbench.Session
{
    /// <summary>
    /// The suspected connections of the session, downstream ones first, each with the design
    /// views that show the connection's item.
    /// </summary>
    public class SuspectViewCollection : List<SuspectView>
    {
        public void BuildSuspectViewList(SuspectedFailures suspectedFailures, List<ViewDetails> views)
        {
            Clear();
            foreach (SuspectedConnection connection in suspectedFailures.DownstreamConnections)
                Add(new SuspectView(connection, false, ViewsShowing(connection.FG_Item_ID, views)));
            foreach (SuspectedConnection connection in suspectedFailures.UpstreamConnections)
                Add(new SuspectView(connection, true, ViewsShowing(connection.FG_Item_ID, views)));
        }

        private static List<ViewDetails> ViewsShowing(int objectID, List<ViewDetails> views)
        {
            return views.FindAll(v => v.View is HierData page && page.Appearances.Exists(a => a.ParentObject?.ID == objectID));
        }
    }
}
