using System;
using System.Collections.Generic;

namespace EVRALIX.Workbench.Session.Report
{
    /// <summary>
    /// A Report Resolution is the self-contained outcome of a resolution event in a session.
    /// </summary>
    public class SessionReportResolution
    {
        /// <summary>
        /// The resolution category.
        /// </summary>
        public string ResolutionCategory { get; private set; }

        /// <summary>
        /// The resolution type.
        /// </summary>
        public string ResolutionType { get; private set; }

        /// <summary>
        /// The repairs
        /// </summary>
        public List<SessionReportRepair> Repairs { get; set; }

        /// <summary>
        /// The date/time the resolution was entered
        /// </summary>
        public DateTime EnteredOn { get; private set; }

        /// <summary>
        /// The count
        /// </summary>
        public int Count { get; private set; }

        /// <summary>
        /// Extra questions/comments for the customer.
        /// </summary>
        public string Feedback { get; private set; }

        /// <summary>
        /// Creates a Report Resolution from a Session Logger entry
        /// </summary>
        /// <param name="resolutionCategory">The resolution category</param>
        /// <param name="resolutionType">The resolution type</param>
        /// <param name="repairs">List of repairs</param>
        /// <param name="enteredOn">The entered date</param>
        /// <param name="feedback">Questions, or comments, for the customer</param>
        public SessionReportResolution(string resolutionCategory, string resolutionType, List<SessionReportRepair> repairs, DateTime enteredOn, string feedback)
        {
            ResolutionCategory = resolutionCategory;
            ResolutionType = resolutionType;
            // The caller's list is kept as is, not copied, so later changes to it show up here.
            // Null is accepted.
            Repairs = repairs;
            EnteredOn = enteredOn;
            // A resolution built from one dated entry always counts once.
            Count = 1;
            Feedback = feedback;
        }

        /// <summary>
        /// Creates a Report Resolution from a Session Logger entry
        /// </summary>
        /// <param name="resolutionCategory">The resolution category</param>
        /// <param name="resolutionType">The resolution type</param>
        /// <param name="repairs">List of repairs</param>
        /// <param name="count">The count of resolution (may be 1 or greater)</param>
        public SessionReportResolution(string resolutionCategory, string resolutionType, List<SessionReportRepair> repairs, int count, string feedback)
        {
            ResolutionCategory = resolutionCategory;
            ResolutionType = resolutionType;
            Repairs = repairs;
            // new DateTime() is DateTime.MinValue (midnight, 1 January of year 1). It marks an
            // aggregated resolution that has no single entry date, so readers of EnteredOn should
            // not treat it as a real time.
            EnteredOn = new DateTime();
            // The count is not checked, so zero or negative values pass through.
            Count = count;
            Feedback = feedback;
        }
    }
}
