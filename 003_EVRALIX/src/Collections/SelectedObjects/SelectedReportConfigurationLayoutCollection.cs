using EVRALIX.Workbench.Reports;

namespace EVRALIX.Collections.SelectedObjects
{
    /// <summary>
    /// The selected report configurations.
    /// </summary>
    public class SelectedReportConfigurationLayoutCollection : SelectedItemCollection<IReportConfiguration>
    {
    }
}
