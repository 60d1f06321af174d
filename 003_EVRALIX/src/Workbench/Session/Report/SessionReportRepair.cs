namespace EVRALIX.Workbench.Session.Report
{
    /// <summary>
    /// A report repair is the self-contained outcome of a repair event in a session.
    /// </summary>
    public class SessionReportRepair
    {
        public string Name { get; private set; }

        public string Description { get; private set; }

        public string Comments { get; private set; }

        /// <summary>
        /// The comment argument is stored as Comments; nothing here checks for null or empty
        /// values.
        /// </summary>
        public SessionReportRepair(string name, string description, string comment)
        {
            Name = name;
            Description = description;
            Comments = comment;
        }
    }
}
