using System.ComponentModel;
using Avalonia;
using Avalonia.Media;

namespace EVRALIX.TXTextControl
{
 /// <summary>
 /// Represents cell formatting props.
 /// </summary>
 public class TableCellFormat
 {
 /// <summary>
 /// Gets or sets the left border width in units twips (1/20 of a point).
 /// </summary>
 [Browsable(false)]
 public int LeftBorderWidth { get; set; }
 /// <summary>
 /// Gets or sets the top border width in units twips (1/20 of a point).
 /// </summary>
 [Browsable(false)]
 public int TopBorderWidth { get; set; }
 /// <summary>
 /// Gets or sets the right border width in units twips (1/20 of a point).
 /// </summary>
 [Browsable(false)]
 public int RightBorderWidth { get; set; }
 /// <summary>
 /// Gets or sets the bottom border width in units twips (1/20 of a point).
 /// </summary>
 [Browsable(false)]
 public int BottomBorderWidth { get; set; }
 /// <summary>
 /// Gets or sets the top text distance in units twips (1/20 of a point).
 /// </summary>
 [Browsable(false)]
 public int TopTextDistance { get; set; }
 /// <summary>
 /// Gets or sets the bottom text distance in units twips (1/20 of a point).
 /// </summary>
 [Browsable(false)]
 public int BottomTextDistance { get; set; }
 /// <summary>
 /// Gets or sets the background color.
 /// </summary>
 [Browsable(false)]
 public Avalonia.Media.Color BackColor { get; set; } = Avalonia.Media.Colors.Transparent;
 // Gets or sets the left text distance.
 /// <summary>
 /// Gets or sets the left text distance in units twips (1/20 of a point).
 /// </summary>
 [Browsable(false)]
 public int LeftTextDistance { get; set; } = 30;
 // Gets or sets the right text distance.
 /// <summary>
 /// Gets or sets the right text distance in units twips (1/20 of a point).
 /// </summary>
 [Browsable(false)]
 public int RightTextDistance { get; set; } = 20;
 // Gets or sets the vertical alignment.
 /// <summary>
 /// Gets or sets the vertical alignment.
 /// </summary>
 [Browsable(false)]
 public VerticalAlignment VerticalAlignment { get; set; } = VerticalAlignment.Bottom;
 // Gets or sets the color of the left border.
 /// <summary>
 /// Gets or sets the color of the left border.
 /// </summary>
 [Browsable(false)]
 public Avalonia.Media.Color LeftBorderColor { get; set; } = Avalonia.Media.Colors.Black;
 // Gets or sets the color of the top border.
 /// <summary>
 /// Gets or sets the color of the top border.
 /// </summary>
 [Browsable(false)]
 public Avalonia.Media.Color TopBorderColor { get; set; } = Avalonia.Media.Colors.Black;
 // Gets or sets the color of the right border.
 /// <summary>
 /// Gets or sets the color of the right border.
 /// </summary>
 [Browsable(false)]
 public Avalonia.Media.Color RightBorderColor { get; set; } = Avalonia.Media.Colors.Black;
 // Gets or sets the color of the bottom border.
 /// <summary>
 /// Gets or sets the color of the bottom border.
 /// </summary>
 [Browsable(false)]
 public Avalonia.Media.Color BottomBorderColor { get; set; } = Avalonia.Media.Colors.Black;

 // Internal constructor.
 internal TableCellFormat()
 {

 }

        /// <summary>
        /// The background is drawn first so that the borders are drawn over it. Each border is
        /// skipped when its width is 0 or negative.
        /// </summary>
        public void Draw(Avalonia.Media.DrawingContext drawingContext, TableCell cell, Avalonia.Rect cellRect)
        {
            // Fill background if a custom color is set
            if (this.BackColor != Avalonia.Media.Colors.Transparent)
            {
                drawingContext.FillRectangle(new Avalonia.Media.SolidColorBrush(this.BackColor), cellRect);
            }

            // Draw left border if > 0
            if (this.LeftBorderWidth > 0)
            {
                // The twip width is passed to the pen without conversion. Each stroke is centred
                // on the edge of the rectangle, so half of it falls outside the cell.
                var pen = new Avalonia.Media.Pen(
                    new Avalonia.Media.SolidColorBrush(this.LeftBorderColor),
                    this.LeftBorderWidth);
                drawingContext.DrawLine(pen, cellRect.TopLeft, cellRect.BottomLeft);
            }

            // Draw top border if > 0
            if (this.TopBorderWidth > 0)
            {
                var pen = new Avalonia.Media.Pen(
                    new Avalonia.Media.SolidColorBrush(this.TopBorderColor),
                    this.TopBorderWidth);
                drawingContext.DrawLine(pen, cellRect.TopLeft, cellRect.TopRight);
            }

            // Draw right border if > 0
            if (this.RightBorderWidth > 0)
            {
                var pen = new Avalonia.Media.Pen(
                    new Avalonia.Media.SolidColorBrush(this.RightBorderColor),
                    this.RightBorderWidth);

                drawingContext.DrawLine(pen, cellRect.TopRight, cellRect.BottomRight);
            }

            // Draw bottom border if > 0
            if (this.BottomBorderWidth > 0)
            {
                var pen = new Avalonia.Media.Pen(
                    new Avalonia.Media.SolidColorBrush(this.BottomBorderColor),
                    this.BottomBorderWidth);

                drawingContext.DrawLine(pen, cellRect.BottomLeft, cellRect.BottomRight);
            }
        }
    }
}
