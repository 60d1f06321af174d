/*
 * Holds line-numbering settings; numbering starts at 1 and counts by 1 unless changed, and is off
 * by default.
 */
using EVRALIX.DataConverters.MSWordReports.Enums;

namespace EVRALIX.DataConverters.MSWordReports.DataFields
{
    public class LineNumbering
    {
        public NumberingRule RestartMode { get; set; }

        public int StartingNumber { get; set; } = 1;

        public int CountBy { get; set; } = 1;

        public float DistanceFromText { get; set; }

        public bool Active { get; set; }
    }
}
