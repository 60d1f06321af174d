/*
 * Changes the image's current brush, pen or font when rendered. A negative index is read as a
 * stock object: a new brush, pen or font is built and written to the image, and the matching
 * immutable flag is cleared. A non-negative index selects an entry in the image's GDI object table
 * and calls that object's own Render, so the object applies itself. The image reference taken at
 * parse time lets ToString name the table entry.
 */
using System;
using EVRALIX.Draw.EMF;
using SkiaSharp;

namespace EVRALIX.Draw.EMF.GDI
{
    /// <summary>
    /// EMR_SELECTOBJECT Record
    /// https://msdn.microsoft.com/en-us/library/cc241380.aspx
    /// </summary>
    public class EMR_SelectObject : EMFRecord
    {
        /// <summary>
        /// Taken from the reader when the record is parsed; it may be null, which ToString checks
        /// before indexing the table.
        /// </summary>
        private readonly EMFImage EMFImage;

        /// <summary>
        /// Gets the type of EMF record.
        /// </summary>
        /// <value>
        /// The type of the record.
        /// </value>
        public override RecordType RecordType => RecordType.EMR_SELECTOBJECT;

        /// <summary>
        /// Gets or sets the index of the object to select from the EMF object table.
        /// </summary>
        /// <value>
        /// The index of the object.
        /// </value>
        public int ObjectIndex { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="Length">The length.</param>
        public EMR_SelectObject(EMFReader reader, int Length)
        {
            EMFImage = reader.EMFImage;

            // Retrieve the data from the stream
            ObjectIndex = reader.ReadInt32();

            // Determine the amount of the record that has been read
            int offset = 12;

            // If there is more to this record than we need, eat the surplus bytes
            if (offset < Length)
            {
                // Bytes past the 12 read so far (8-byte header plus the 4-byte index) are skipped
                // so the reader stays aligned on the next record.
                reader.ReadBytes(Length - offset);
            }
        }

        /// <summary>
        /// Each call returns a new paint, so no stock selection shares its instance with an earlier
        /// one.
        /// </summary>
        private static SKPaint CreateStockBrush(SKColor color)
        {
            return new SKPaint
            {
                Color = color,
                Style = SKPaintStyle.Fill,
                IsAntialias = true
            };
        }

        /// <summary>
        /// Stroke width is one unit times scale: a scale of 2.5 gives a 2.5-wide stroke.
        /// </summary>
        private static SKPaint CreateStockPen(SKColor color, float scale)
        {
            return new SKPaint
            {
                Color = color,
                Style = SKPaintStyle.Stroke,
                StrokeWidth = 1 * scale,
                IsAntialias = true
            };
        }

        /// <summary>
        /// The typeface is looked up by family name; the size is passed through unchanged.
        /// </summary>
        private static SKFont CreateStockFont(string familyName, float size)
        {
            return new SKFont(SKTypeface.FromFamilyName(familyName), size);
        }

        /// <summary>
        /// renders this instance using the specified EMF image
        /// </summary>
        /// <param name="emf">The EMF image.</param>
        public override void Render(EMFImage emf)
        {
            // Only negative indexes are stock objects; a value that matches no case reaches the
            // default branch and changes nothing.
            if (ObjectIndex < 0)
            {
                // The ObjectIndex is a Stock Object.
                StockObject s = (StockObject)ObjectIndex;
                switch (s)
                {
                    case StockObject.WHITE_BRUSH:
                        emf.CurrentBrush = CreateStockBrush(SKColors.White);
                        emf.brushIsImmutable = false;
                        break;

                    case StockObject.LTGRAY_BRUSH:
                        emf.CurrentBrush = CreateStockBrush(SKColors.LightGray);
                        emf.brushIsImmutable = false;
                        break;

                    case StockObject.GRAY_BRUSH:
                        emf.CurrentBrush = CreateStockBrush(SKColors.Gray);
                        emf.brushIsImmutable = false;
                        break;

                    case StockObject.DKGRAY_BRUSH:
                        emf.CurrentBrush = CreateStockBrush(SKColors.DarkGray);
                        emf.brushIsImmutable = false;
                        break;

                    case StockObject.BLACK_BRUSH:
                        emf.CurrentBrush = CreateStockBrush(SKColors.Black);
                        emf.brushIsImmutable = false;
                        break;

                    case StockObject.NULL_BRUSH:
                        // A null brush makes the shown fill paths skip filling: FillPath and
                        // Rectangle both test CurrentBrush for null.
                        emf.CurrentBrush = null;
                        emf.brushIsImmutable = false;
                        break;

                    case StockObject.WHITE_PEN:
                        // The white pen is scaled by DPIScale alone, while the black pen also
                        // multiplies by ImageScale: with DPIScale 1.5 and ImageScale 2 the white
                        // pen is 1.5 wide and the black pen 3.
                        emf.CurrentPen = CreateStockPen(SKColors.White, emf.DPIScale);
                        emf.penIsImmutable = false;
                        break;

                    case StockObject.BLACK_PEN:
                        emf.CurrentPen = CreateStockPen(SKColors.Black, emf.DPIScale * emf.ImageScale);
                        emf.penIsImmutable = false;
                        break;

                    case StockObject.NULL_PEN:
                        // A null pen makes Rectangle skip its outline.
                        emf.CurrentPen = null;
                        emf.penIsImmutable = false;
                        break;

                    case StockObject.OEM_FIXED_FONT:
                        // All stock fonts are built at size 12, each with the family named here.
                        emf.Font = CreateStockFont("Courier New", 12);
                        emf.fontIsImmutable = false;
                        break;

                    case StockObject.ANSI_FIXED_FONT:
                        emf.Font = CreateStockFont("Courier New", 12);
                        emf.fontIsImmutable = false;
                        break;

                    case StockObject.ANSI_VAR_FONT:
                        emf.Font = CreateStockFont("Arial", 12);
                        emf.fontIsImmutable = false;
                        break;

                    case StockObject.SYSTEM_FONT:
                        emf.Font = CreateStockFont("Lucida Console", 12);
                        emf.fontIsImmutable = false;
                        break;

                    case StockObject.DEVICE_DEFAULT_FONT:
                        emf.Font = CreateStockFont("Lucida Console", 12);
                        emf.fontIsImmutable = false;
                        break;

                    case StockObject.DEFAULT_GUI_FONT:
                        emf.Font = CreateStockFont("Courier New", 12);
                        emf.fontIsImmutable = false;
                        break;

                    case StockObject.SYSTEM_FIXED_FONT:
                        emf.Font = CreateStockFont("Arial", 12);
                        emf.fontIsImmutable = false;
                        break;

                    case StockObject.NULL_RGN:
                        // This selects a transparent brush rather than null; Rectangle still skips
                        // its fill because it tests for a transparent colour.
                        emf.CurrentBrush = CreateStockBrush(SKColors.Transparent);
                        emf.brushIsImmutable = false;
                        break;

                    case StockObject.Undocumented1:
                        // A black stroke pen scaled by DPIScale only, like the white pen.
                        emf.CurrentPen = CreateStockPen(SKColors.Black, emf.DPIScale);
                        emf.penIsImmutable = false;
                        break;

                    default:
                        break;
                }
            }
            else
            {
                // An index at or past the table's count, or a null entry, leaves the current state
                // unchanged.
                if (ObjectIndex < emf.GDIObjects.Count)
                {
                    IGDIObject obj = emf.GDIObjects[ObjectIndex];
                    if (obj != null)
                    {
                        obj.Render(emf);
                    }
                }
            }
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            IGDIObject graphicsobj = null;

            // A negative index prints the StockObject name, or the bare number when the value
            // matches no enum member.
            if (ObjectIndex < 0)
            {
                // The ObjectIndex is a Stock Object.
                return string.Format("Select {0}", (StockObject)ObjectIndex);
            }
            else
            {
                // The table lookup runs only when the image reference was captured and the index
                // lies within the table.
                if (EMFImage != null && ObjectIndex >= 0 && ObjectIndex < EMFImage.GDIObjects.Count)
                {
                    graphicsobj = EMFImage.GDIObjects[ObjectIndex];
                }
            }

            if (graphicsobj != null)
            {
                return "Select Object " + graphicsobj.ToString();
            }
            else
            {
                // This fallback prints the raw index when there is no image, the index is out of
                // range, or the entry is null.
                return string.Format("Select Object {0}", ObjectIndex);
            }
        }
    }
}
