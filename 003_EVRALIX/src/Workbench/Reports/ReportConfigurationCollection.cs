using System.Xml;
using EVRALIX.Collections;
using EVRALIX.Workbench.Session.Report;
using EVRALIX.Xml;

namespace EVRALIX.Workbench.Reports
{
    /// <summary>
    /// The report configurations of a diagnostic, written as the Reports element. A change in a
    /// configuration marks the list changed.
    /// </summary>
    public class ReportConfigurationCollection : UpdatableList<IReportConfiguration>
    {
        protected override string ElementName => "Reports";

        public override void Add(IReportConfiguration item)
        {
            item.UpdateStateChanged += Item_UpdateStateChanged;
            base.Add(item);
        }

        private void Item_UpdateStateChanged(object sender, EventArgs e)
        {
            if ((sender as IReportConfiguration)?.UpdateRequired ?? false)
                UpdateRequired = true;
        }

        public List<IReportConfiguration> FindConfigurationsOfType(ReportType reportType)
        {
            return _list.FindAll(c => c.ReportType == reportType);
        }

        /// <summary>
        /// Gives every configuration without an ID of its own (0 or less, or one already taken
        /// by an earlier configuration) the next free ID.
        /// </summary>
        public void FixIDs()
        {
            var used = new HashSet<int>();
            int next = _list.Count == 0 ? 1 : Math.Max(1, _list.Max(c => c.ID) + 1);
            foreach (IReportConfiguration configuration in _list)
            {
                if (configuration.ID <= 0 || !used.Add(configuration.ID))
                {
                    configuration.ID = next++;
                    used.Add(configuration.ID);
                }
            }
        }

        public override bool Import(MlReader reader, string NodeName)
        {
            if (!NodeName.Equals("SessionReportOptions"))
                return false;
            SessionReportOptions options = reader.ReadClassData<SessionReportOptions>(NodeName);
            if (options != null)
            {
                options.UpdateStateChanged += Item_UpdateStateChanged;
                AddLoaded(options);
            }
            return true;
        }

        protected override void WriteItem(XmlWriter writer, IReportConfiguration item)
        {
            item.WriteXml(writer);
        }
    }
}
