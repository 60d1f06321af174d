using System;

namespace EVRALIX.DataConverters.MSWordReports.DataFields
{
    public class Bookmark
    {
        /// <summary>
        /// Gets or sets the data field range of the bookmark.
        /// </summary>
        public DataFieldRange Range { get; set; }
        public bool Column { get; set; }
        public bool Empty
        {
            get
            {
                // A missing range counts as empty, so callers can test Empty without checking
                // Range for null first.
                return Range == null || string.IsNullOrEmpty(Range.Text);
            }
        }

        /// <summary>
        /// Gets or sets the starting index of the range.
        /// </summary>
        public int Start { get; set; }

        /// <summary>
        /// Gets or sets the ending index of the range.
        /// </summary>
        public int End { get; set; }

        /// <summary>
        /// Gets or sets the name of the bookmark.
        /// </summary>
        public string Name { get; set; } = string.Empty;

        public Bookmark()
        {
        }
        public Bookmark(string name, DataFieldRange range, int start, int end)
        {
            Name = name;
            Range = range;
            Start = start;
            End = end;
        }
        public Bookmark Clone()
        {
            // Column is not a constructor parameter, so it is set here; without this the clone
            // would never mark a column.
            return new Bookmark(Name, Range, Start, End) { Column = Column };
        }
    }
}
