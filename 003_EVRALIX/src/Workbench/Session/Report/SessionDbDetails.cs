/*
 * Maps two enums to and from the text in their StringValueAttribute, and holds the settings and
 * entry lists for a session report. The extension methods read that attribute by reflection. The
 * parse methods reverse the mapping by scanning every member through those same extension methods,
 * so both directions rely on the same attribute text.
 */
using EVRALIX.Enums;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace EVRALIX.Workbench.Session.Report
{
    public static class DisplayRepairTypeExtensions
    {
        public static string ToXmlString(this DisplayRepairType val)
        {
            // Looks up the member by name; an integer cast outside the defined members finds no
            // field, so an empty string is returned.
            FieldInfo field = val.GetType().GetField(val.ToString());
            if (field == null) { return string.Empty; }   // unknown key
            var attributes = (StringValueAttribute[])field.GetCustomAttributes(typeof(StringValueAttribute), false);
            // A member without the attribute maps to an empty string; only the first attribute
            // counts.
            if (attributes.Length == 0) { return ""; }
            return attributes[0].StringValue;
        }
    }

    public class DisplayRepairTypeClass
    {
        public static DisplayRepairType ParseString(string val)
        {
            // Linear scan in Enum.GetValues order with an ordinal, case-sensitive comparison. If
            // two members share a text, the first one yielded wins. An empty input matches the
            // first member lacking the attribute, if any.
            foreach (DisplayRepairType enumVal in Enum.GetValues(typeof(DisplayRepairType)))
            {
                if (enumVal.ToXmlString().Equals(val))
                {
                    return enumVal;
                }
            }

            // Reached for null or unmatched text, so callers cannot tell unknown input from a real
            // None.
            return DisplayRepairType.None;
        }
    }

    public static class DisplayResolutionTypeExtensions
    {
        public static string ToXmlString(this DisplayResolutionType val)
        {
            FieldInfo field = val.GetType().GetField(val.ToString());
            if (field == null) { return string.Empty; }   // unknown key
            var attributes = (StringValueAttribute[])field.GetCustomAttributes(typeof(StringValueAttribute), false);
            if (attributes.Length == 0) { return ""; }
            return attributes[0].StringValue;
        }
    }

    public class DisplayResolutionTypeClass
    {
        public static DisplayResolutionType ParseString(string val)
        {
            foreach (DisplayResolutionType enumVal in Enum.GetValues(typeof(DisplayResolutionType)))
            {
                if (enumVal.ToXmlString().Equals(val))
                {
                    return enumVal;
                }
            }

            return DisplayResolutionType.None;
        }
    }

    public class SessionDatabaseDetails
    {
        private DateTime endDate;
        public bool UseDatabase { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get { return endDate; } set { endDate = value; } }
        /// <summary>
        /// These lists are created here and cannot be replaced from outside; callers fill them in
        /// place.
        /// </summary>
        public List<SessionReportRepair> Repairs { get; private set; } = new List<SessionReportRepair>();
        public List<SessionReportResolution> SessionResolutions { get; private set; } = new List<SessionReportResolution>();
        public List<SessionReportResolution> HistoryResolutions { get; private set; } = new List<SessionReportResolution>();
        public bool IsHistoryDiagnosis { get; set; } = true;
        public string TicketName { get; set; } = "Ticket";
        public string TicketNumber { get; set; } = string.Empty;

        public SessionDatabaseDetails()
        {
            UseDatabase = false;
            // The two dates come from separate clock reads, so EndDate may be a few ticks after
            // StartDate.
            StartDate = DateTime.Now;
            EndDate = DateTime.Now;
        }
        public SessionDatabaseDetails(bool useDatabase, DateTime startDate, DateTime endDate)
        {
            UseDatabase = useDatabase;
            StartDate = startDate;
            EndDate = endDate;
        }

        /// <summary>
        /// Appends without clearing the lists, so a second call duplicates every entry.
        /// </summary>
        public void SetupDemoData()
        {
            Repairs.Add(new SessionReportRepair("Repair 1", "Did Something", "Repair Comment 1"));
            Repairs.Add(new SessionReportRepair("Repair 2", "Did Something Else", "Repair Comment 2"));

            SessionResolutions.Add(new SessionReportResolution("", "", new List<SessionReportRepair>() { new SessionReportRepair("Repair 1", "Did Something", "Repair Comment 1") }, DateTime.Now, "Fixed the problem using Repair 1."));
        }
    }
}
