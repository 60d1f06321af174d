/*
 * Paragraph layout settings: alignment, indents, spacing, frame, tab stops and page-flow options,
 * plus a flag enum with one bit per setting that names which settings a change touches. Tab data
 * lives in two arrays whose lengths are not tied together. Positions start with MaxTabs zero slots
 * and types start empty.
 */
using System.ComponentModel;

namespace EVRALIX.TXTextControl
{
    public class ParagraphFormat
    {
        public enum Attribute
        {
            /// <summary>
            /// Bits 0x1 through 0x20000 cover eighteen settings, and All ORs them into 0x3FFFF.
            /// </summary>
            Alignment = 0x00000001,
            LeftIndent = 0x00000002,
            RightIndent = 0x00000004,
            TopDistance = 0x00000008,
            BottomDistance = 0x00000010,
            LineSpacing = 0x00000020,
            AbsoluteLineSpacing = 0x00000040,
            TabPositions = 0x00000080,
            TabTypes = 0x00000100,
            Frame = 0x00000200,
            FrameStyle = 0x00000400,
            FrameLineWidth = 0x00000800,
            FrameDistance = 0x00001000,
            HangingIndent = 0x00002000,
            KeepLinesTogether = 0x00004000,
            KeepWithNext = 0x00008000,
            PageBreakBefore = 0x00010000,
            WidowOrphanLines = 0x00020000,
            All = Alignment | LeftIndent | RightIndent | TopDistance | BottomDistance | LineSpacing | AbsoluteLineSpacing | TabPositions | TabTypes | Frame | FrameStyle | FrameLineWidth | FrameDistance | HangingIndent | KeepLinesTogether | KeepWithNext | PageBreakBefore | WidowOrphanLines
        }

        /// <summary>
        /// Sets the length of TabPositions for instances built without a tab count.
        /// </summary>
        public const int MaxTabs = 14;

        public ParagraphFormat()
        {

        }

        /// <summary>
        /// Only Alignment is set here; every other property keeps its initial value.
        /// </summary>
        public ParagraphFormat(HorizontalAlignment alignment)
        {
            Alignment = alignment;
        }

        /// <summary>
        /// Allocates tabCount zeroed tab positions. TabTypes stays empty, so the two lengths can
        /// differ.
        /// </summary>
        internal ParagraphFormat(int tabCount)
        {
            // Replaces the MaxTabs-long array made by the property initializer, which runs before
            // this body.
            TabPositions = new int[tabCount];
        }

        /// <summary>
        /// DefaultValue is metadata for designers and serializers and does not set the property.
        /// Among the attributed properties, only Frame gets its start value from an initializer;
        /// the others start at their type's zero value.
        /// </summary>
        [Browsable(false)]
        [DefaultValue(0)]
        public int AbsoluteLineSpacing { get; set; }

        [DefaultValue(HorizontalAlignment.Left)]
        public HorizontalAlignment Alignment { get; set; }

        [DefaultValue(0)]
        public int BottomDistance { get; set; }

        [DefaultValue(FrameStyle.Single)]
        public FrameStyle FrameStyle { get; set; }

        [DefaultValue(20)]
        public int FrameLineWidth { get; set; }

        [DefaultValue(0)]
        public int FrameDistance { get; set; }

        [DefaultValue(0)]
        public int HangingIndent { get; set; }

        [DefaultValue(false)]
        public bool KeepLinesTogether { get; set; }

        [DefaultValue(false)]
        public bool KeepWithNext { get; set; }

        [DefaultValue(0)]
        public int LeftIndent { get; set; }

        [DefaultValue(100)]
        public int LineSpacing { get; set; }

        [DefaultValue(false)]
        public bool PageBreakBefore { get; set; }

        [DefaultValue(0)]
        public int RightIndent { get; set; }

        [DefaultValue(0)]
        public int TopDistance { get; set; }

        [DefaultValue(0)]
        public int WidowOrphanLines { get; set; }

        [DefaultValue(Frame.None)]
        public Frame Frame { get; set; } = Frame.None;

        public int[] TabPositions { get; set; } = new int[MaxTabs];

        public TabType[] TabTypes { get; set; } = [];

    }
}
