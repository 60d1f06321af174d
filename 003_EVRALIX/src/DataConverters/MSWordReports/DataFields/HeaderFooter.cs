/*
 * One header or footer entry: its page kind (primary by default), its link-to-previous flag and
 * its content range.
 */
using EVRALIX.DataConverters.MSWordReports.Enums;

namespace EVRALIX.DataConverters.MSWordReports.DataFields
{
    public class HeaderFooter
    {
        public bool LinkToPrevious { get; set; }

        public HeaderFooterIndex Index { get; set; } = HeaderFooterIndex.HeaderFooterPrimary;

        public DataFieldRange Range { get; set; } = new DataFieldRange();
    }
}
