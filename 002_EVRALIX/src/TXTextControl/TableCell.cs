using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace EVRALIX.TXTextControl;

/// <summary>
/// Represents the cell of a table.
/// </summary>
public class TableCell
{
    private int columnNumber;
    private TableCellFormat tableCellFormat = new TableCellFormat();

    [Browsable(false)]
    public string FontName { get; set; } = "Segoe UI";

    /// <summary>
    /// Font size in units: twips (1/20 of a point)
    /// </summary>
    [Browsable(false)]
    public int FontSize { get; set; } = 200;

    // used if there are merged cells
    public MergedCellCollection MergedCells { get; internal set; }

    // returns True if the cell is part of one or more merged cells
    public bool IsMerged => MergedCells != null;

    /// <summary>
    /// Gets the row of this cell.
    /// </summary>
    public TableRow ParentRow { get; internal set; }

    /// <summary>
    /// Gets the column of this cell.
    /// </summary>
    public TableColumn ParentColumn { get; internal set; }

    /// <summary>
    /// Gets or sets  bold
    /// </summary>
    [Browsable(false)]
    public bool Bold { get; set; }

    /// <summary>
    /// Gets or sets  italic
    /// </summary>
    [Browsable(false)]
    public bool Italic { get; set; }

    /// <summary>
    /// Gets the required cell height, based on the current text and font size in the cell and the cell width.
    /// </summary>
    [Browsable(false)]
    public int RequiredHeight
    {
        get
        {
            // All widths here are in twips. The default 200-wide column leaves 200-30-20 = 150
            // twips for text.
            int textWidth = Width - CellFormat.LeftTextDistance - CellFormat.RightTextDistance;
            if (textWidth <= 0)
            {
                // When the padding leaves no room for text, only the vertical padding is counted.
                return CellFormat.TopTextDistance + CellFormat.BottomTextDistance;
            }
            // Convert twips to points
            float fontPt = FontSize / 20.0f;
            float maxWidthPt = textWidth / 20.0f;

            var skStyle = new SkiaSharp.SKFontStyle(
                Bold ? SkiaSharp.SKFontStyleWeight.Bold : SkiaSharp.SKFontStyleWeight.Normal,
                SkiaSharp.SKFontStyleWidth.Normal,
                Italic ? SkiaSharp.SKFontStyleSlant.Italic : SkiaSharp.SKFontStyleSlant.Upright);
            using var typeface = SkiaSharp.SKTypeface.FromFamilyName(FontName, skStyle);
            using var font = new SkiaSharp.SKFont(typeface, fontPt, scaleX: 1.0f, skewX: 0.0f);
            font.GetFontMetrics(out var metrics);
            // This is the line advance in points: the descent below the baseline, plus the ascent
            // above it (returned as a negative value), plus the leading.
            float lineHeight = metrics.Descent - metrics.Ascent + metrics.Leading;
            string text = Text ?? string.Empty;
            if (text.Length == 0)
            {
                // Empty text still takes one line. Padding is converted to points here and the
                // total is converted back to twips, with truncation.
                return (int)(((lineHeight + CellFormat.TopTextDistance / 20.0f + CellFormat.BottomTextDistance / 20.0f)) * 20);
            }

            // Each '\n' starts a new line. An empty segment, such as one produced by "\n\n", still
            // counts as one line.
            string[] segments = text.Split('\n');
            int lines = 0;
            foreach (string segment in segments)
            {
                if (segment.Length == 0)
                {
                    lines += 1;
                    continue;
                }
                lines += MeasureLineCount(font, segment, maxWidthPt);
            }

            // The total in points is multiplied by 20 to give twips. The cast truncates any
            // fraction.
            return (int)((lines * lineHeight + CellFormat.TopTextDistance / 20.0f + CellFormat.BottomTextDistance / 20.0f) * 20);
        }
    }

    /// <summary>
    /// This counts wrapped lines by measuring the text from the current line start to each
    /// character in turn. A line breaks after its last space when one exists, and otherwise at the
    /// character that overflowed.
    /// </summary>
    private static int MeasureLineCount(SkiaSharp.SKFont font, string text, float maxWidth)
    {
        int lines = 1;
        int lineStart = 0;
        int lastBreak = -1;
        for (int i = 0; i < text.Length; i++)
        {
            if (text[i] == ' ')
            {
                lastBreak = i;
            }
            ushort[] glyphs = new ushort[text[lineStart..(i + 1)].Length];
            font.GetGlyphs(text[lineStart..(i + 1)], glyphs);
            SkiaSharp.SKRect bounds;
            font.MeasureText(glyphs, out bounds);
            float width = bounds.Width;
            // The check for i > lineStart ensures a single character wider than maxWidth still
            // stays on its own line and does not cause an endless break.
            if (width > maxWidth && i > lineStart)
            {
                lines++;
                lineStart = (lastBreak > lineStart) ? lastBreak + 1 : i;
                lastBreak = -1;
            }
        }
        return lines;
    }

    // Gets the formatting props of the cell.
    [Browsable(false)]
    public TableCellFormat CellFormat
    {
        get => tableCellFormat;
        set => tableCellFormat = value;
    }

    // Gets the Column.
    [Browsable(false)]
    public int Column
    {
        get => columnNumber;
        set => columnNumber = value;
    }

    // Gets the length of the text in characters.
    [Browsable(false)]
    public int Length => Text.Length;

    /// <summary>
    /// Unique name of table cell.
    /// </summary>
    [Browsable(false)]
    public string Name { get; set; }

    // Gets the position in the table.
    [Browsable(false)]
    public int Position { get; set; }

    // Gets the row.
    [Browsable(false)]
    public int Row => ParentRow.Index;

    // Gets the start position.
    [Browsable(false)]
    public int Start { get; set; }

    /// <summary>
    /// Gets or sets the text in the table cell.
    /// </summary>
    [Browsable(false)]
    public string Text { get; set; } = string.Empty;

    // Gets the cell width.
    [Browsable(false)]
    public int Width => ParentColumn.Width;

    // Internal constructor.
    internal TableCell(TableRow parentRow, TableColumn parentColumn)
    {
        ParentRow = parentRow;
        ParentColumn = parentColumn;
    }
}

public class TableCellCollection : IEnumerable<TableCell>
{
    private readonly List<TableCell> cells;

    public TableRow ParentRow { get; internal set; }

    public int Count => cells.Count;

    // Internal constructor.
    internal TableCellCollection(TableRow parentRow)
    {
        cells = new List<TableCell>();
        ParentRow = parentRow;
    }

    public IEnumerator<TableCell> GetEnumerator()
    {
        return cells.GetEnumerator();
    }

    // Also provide the non-generic IEnumerable implementation (required by IEnumerable<T>)
    IEnumerator IEnumerable.GetEnumerator()
    {
        return ((IEnumerable)cells).GetEnumerator();
    }

    /// <summary>
    /// Adding a cell re-parents it to this collection's row, overriding whatever row it had before.
    /// </summary>
    public void Add(TableCell cell)
    {
        cell.ParentRow = ParentRow;
        cells.Add(cell);
    }

    public TableCell this[int index] => cells[index];

    public TableCell GetItem(int index)
    {
        return cells[index];
    }

    public void AddRange(IEnumerable<TableCell> cells)
    {
        foreach (TableCell cell in cells)
        {
            Add(cell);
        }
    }

    public void Clear()
    {
        cells.Clear();
    }

    public bool Contains(TableCell cell)
    {
        return cells.Contains(cell);
    }

    public void Remove(TableCell cell)
    {
        cells.Remove(cell);
    }

    /// <summary>
    /// This removes the last cell and does nothing when the collection is empty.
    /// </summary>
    public void Remove()
    {
        if (cells.Count > 0)
        {
            cells.RemoveAt(cells.Count - 1);
        }
    }
}
