using System;

namespace EVRALIX.Workbench
{
    /// <summary>
    /// Class for holding guid history records.
    /// </summary>
    public class GuidHistoryRecord
    {
        /// <summary>
        /// Gets or sets the date stamp.
        /// </summary>
        public DateTime DateStamp { get; set; }

        /// <summary>
        /// Gets or sets the Guid.
        /// </summary>
        public Guid Guid { get; set; }

        /// <summary>
        /// Gets or sets the Comment.
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="GuidHistoryRecord"/> class.
        /// </summary>
        /// <param name="guid">The guid.</param>
        /// <param name="dateStamp">The date and time.</param>
        /// <param name="comment">The comment to use when redirecting.</param>
        public GuidHistoryRecord(Guid guid, DateTime dateStamp, string comment = "")
        {
            // Values are stored exactly as given, with no check on an empty Guid or a default
            // date.
            this.Guid = guid;
            this.DateStamp = dateStamp;
            // The comment defaults to an empty string and is kept as null if null is passed.
            this.Comment = comment;
        }
    }
}
