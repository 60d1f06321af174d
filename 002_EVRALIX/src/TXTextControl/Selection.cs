/*
 * Character and paragraph formatting for a text range given by Start and Length, with its text,
 * font, colors and nested paragraph, list and section formats. A flag enum names which attributes
 * a change touches, and a three-value result enum sits beside it. Each instance creates its own
 * nested format objects, so two selections share one only if a caller assigns it.
 */
using System.ComponentModel;
using Avalonia.Media;

namespace EVRALIX.TXTextControl
{

    public class Selection
    {
        public enum Attribute
        {
            /// <summary>
            /// Bit 0x80 has no member, yet All = 0x3FFF sets every bit from 0x1 through 0x2000, so
            /// it includes 0x80. TextBackColor's literal is written with nine digits but equals
            /// 0x200.
            /// </summary>
            Baseline = 0x00000001,
            Bold = 0x00000002,
            Italic = 0x00000004,
            FontName = 0x00000008,
            FontSize = 0x00000010,
            Strikeout = 0x00000020,
            Underline = 0x00000040,
            ForeColor = 0x00000100,
            TextBackColor = 0x000000200,
            Start = 0x00000400,
            Length = 0x00000800,
            Text = 0x00001000,
            FormattingStyle = 0x00002000,
            All = 0x00003FFF
        }

        public enum DialogResult
        {
            None,
            Cancel,
            OK
        }

        public Selection()
        {
        }

        [Browsable(false)]
        [DefaultValue(0)]
        public int Baseline { get; set; }

        [Browsable(false)]
        [DefaultValue(false)]
        public bool Bold { get; set; }

        [Browsable(false)]
        [DefaultValue(false)]
        public bool Italic { get; set; }

        [Browsable(false)]
        public string FontName { get; set; } = "Segoe UI";

        /// <summary>
        /// Here the initializer and DefaultValue agree, so a new instance and the designer default
        /// are both 200.
        /// </summary>
        [DefaultValue(200)]
        [Browsable(false)]
        public int FontSize { get; set; } = 200;

        [Browsable(false)]
        [DefaultValue(0)]
        public int Length { get; set; }

        [Browsable(false)]
        [DefaultValue(0)]
        public int Start { get; set; }

        [Browsable(false)]
        [DefaultValue(false)]
        public bool Strikeout { get; set; }

        /// <summary>
        /// New selections start with Avalonia's black foreground and, below, a transparent text
        /// background.
        /// </summary>
        [Browsable(false)]
        public Color ForeColor { get; set; } = Colors.Black;

        [Browsable(false)]
        public string FormattingStyle { get; set; } = string.Empty;

        [Browsable(false)]
        public ListFormat ListFormat { get; set; } = new ListFormat();

        [Browsable(false)]
        public ParagraphFormat ParagraphFormat { get; set; } = new ParagraphFormat();

        [Browsable(false)]
        public SectionFormat SectionFormat { get; set; } = new SectionFormat();

        [Browsable(false)]
        public string Text { get; set; } = string.Empty;

        [Browsable(false)]
        public Color TextBackColor { get; set; } = Colors.Transparent;

        [Browsable(false)]
        [DefaultValue(FontUnderlineStyle.None)]
        public FontUnderlineStyle Underline { get; set; } = FontUnderlineStyle.None;        
    }
}
