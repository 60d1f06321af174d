using Avalonia.Media;

namespace EVRALIX.TXTextControl
{
    /// <summary>
    /// Border drawn around the pages of a section: line width of each side (0 draws none), its
    /// color, style and distance from the text. A new border draws nothing.
    /// </summary>
    public class PageBorder
    {
        public double LeftWidth { get; set; }
        public double TopWidth { get; set; }
        public double RightWidth { get; set; }
        public double BottomWidth { get; set; }
        public Color Color { get; set; } = Colors.Black;
        public FrameStyle Style { get; set; } = FrameStyle.Single;
        public PageMargins TextDistances { get; set; } = new PageMargins();
    }
}
