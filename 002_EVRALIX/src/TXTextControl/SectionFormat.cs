/*
 * Section layout: break kind, orientation, columns with per-column widths and distances, a column
 * line, page numbering restart, and nested page border, margins and size. Only constructors set
 * the column arrays, which are exposed read-only: elements can change, but the arrays cannot be
 * swapped.
 */
using System.ComponentModel;
using Avalonia.Media;

namespace EVRALIX.TXTextControl
{
    public class SectionFormat
    {
        public enum Attribute
        {
            /// <summary>
            /// All is 0x3FF, which sets every bit from 0x1 through 0x200, including 0x2, although
            /// no member uses 0x2.
            /// </summary>
            BreakKind = 0x00000001,
            Landscape = 0x00000004,
            Columns = 0x00000008,
            ColumnWidths = 0x00000010,
            ColumnDistances = 0x00000020,
            ColumnLineWidth = 0x00000040,
            ColumnLineColor = 0x00000080,
            EqualColumnWidth = 0x00000100,
            RestartPageNumbering = 0x00000200,
            All = 0x000003FF
        }

        public SectionFormat()
        {
        }

        /// <summary>
        /// Widths start as zeros and every distance gets the same value. Columns 3 and
        /// columnDistance 200 give widths [0, 0, 0] and distances [200, 200, 200]. A negative count
        /// throws OverflowException when the arrays are created.
        /// </summary>
        public SectionFormat(int columns, int columnDistance)
        {
            Columns = columns;

            columnWidths = new int[columns];

            this.columnDistances = new int[columns];

            for (int i = 0; i < columns; i++)
            {
                this.columnDistances[i] = columnDistance;
            }
        }

        /// <summary>
        /// Keeps the caller's arrays themselves, so later changes to them show through. Their
        /// lengths are not checked against columns.
        /// </summary>
        public SectionFormat(int columns, int[] columnWidths, int[] columnDistances)
        {
            Columns = columns;
            this.columnWidths = columnWidths;
            this.columnDistances = columnDistances;
        }

        [Browsable(false)]
        public SectionBreakKind BreakKind { get; set; }

        [Browsable(false)]
        public int[] ColumnDistances => columnDistances;

        [Browsable(false)]
        public Color ColumnLineColor { get; set; }

        [Browsable(false)]
        public int ColumnLineWidth { get; set; }

        [Browsable(false)]
        public int Columns { get; set; }

        [Browsable(false)]
        public int[] ColumnWidths => columnWidths;

        [Browsable(false)]
        public bool EqualColumnWidth { get; set; }

        [Browsable(false)]
        public bool Landscape { get; set; }

        public bool RestartPageNumbering { get; set; }

        /// <summary>
        /// Both stay empty unless a column constructor replaces them.
        /// </summary>
        private readonly int[] columnDistances = [];
        private readonly int[] columnWidths = [];

        public PageBorder PageBorder { get; set; } = new PageBorder();

        public PageMargins PageMargins { get; set; } = new PageMargins();

        public PageSize PageSize { get; set; } = new PageSize();
    }
}
