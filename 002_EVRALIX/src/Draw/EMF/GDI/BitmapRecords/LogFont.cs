using System;
using EVRALIX.Draw.EMF.GDI;
using SkiaSharp;

namespace EVRALIX.Draw.EMF.GDI.BitmapRecords
{
    /// <summary>
    /// Logical font read from a metafile record; builds an SKFont from the face name, height,
    /// weight and slant.
    /// </summary>
    public class LogFont : IGDIObject, IEquatable<LogFont>
    {
        private readonly SKFont font;
        private readonly string fontName;
        private readonly float fontSize;

        public int Height { get; set; }
        public int Width { get; set; }
        public int Escapement { get; set; }
        public int Orientation { get; set; }
        public FontWeight Weight { get; set; }
        /// <summary>
        /// Weights above 500 count as bold, so 600 is bold and 500 is not.
        /// </summary>
        public bool IsBold => (int)Weight > 500;
        public bool IsItalic { get; set; }
        public bool IsUnderline { get; set; }
        public bool IsStrikeout { get; set; }
        public FontCharSet CharSet { get; set; }
        public FontPrecision OutPrecision { get; set; }
        public FontClipPrecision ClipPrecision { get; set; }
        /// <summary>
        /// The reader constructor overwrites this initial value with the byte from the record.
        /// </summary>
        public FontQuality Quality = FontQuality.DRAFT_QUALITY;
        public FontPitchAndFamily PitchAndFamily { get; set; }
        public string FaceName => fontName;

        public LogFont(EMFReader reader) 
        {
            int h = reader.ReadInt32();
            // Negative heights are taken by magnitude, so -16 and 16 give the same size.
            if (h < 0) { h = Math.Abs(h); }
            // Sometimes default font sizes return as 0 - change it to a proper default.
            if (h == 0) { h = 12; }

            Height = h;
            Width = reader.ReadInt32();
            Escapement = reader.ReadInt32();
            Orientation = reader.ReadInt32();
            Weight = (FontWeight)reader.ReadInt32();
            // Italic, underline and strikeout are true only when the byte is exactly 1; any other
            // nonzero byte reads as false.
            IsItalic = reader.ReadByte() == 1;
            IsUnderline = reader.ReadByte() == 1;
            IsStrikeout = reader.ReadByte() == 1;
            CharSet = (FontCharSet)reader.ReadByte();
            OutPrecision = (FontPrecision)reader.ReadByte();
            ClipPrecision = (FontClipPrecision)reader.ReadByte();
            Quality = (FontQuality)reader.ReadByte();

            PitchAndFamily = (FontPitchAndFamily)reader.ReadByte();
            // The face name is a fixed 32-character UTF-16 field, 64 bytes, read in full whatever
            // the name's length.
            string fontname = reader.ReadWChars(32);

            // Now set up the font to use.
            float fSize = (float)h;
            // We'll just use this to attempt to choose a font that will work
            SKFontStyleWeight weight = IsBold ? SKFontStyleWeight.Bold : SKFontStyleWeight.Normal;
            SKFontStyleSlant slant = IsItalic ? SKFontStyleSlant.Italic : SKFontStyleSlant.Upright;

            SKTypeface font = SKTypeface.FromFamilyName(fontname, weight, SKFontStyleWidth.Normal, slant);
            // Falls back to the default typeface when the family can't be resolved; horizontal
            // scale 1 and no skew.
            this.font = new SKFont(font ?? SKTypeface.Default, fSize, 1.0f, 0.0f);
            this.fontName = fontname;
            // fontSize holds the height after the sign and zero adjustments; a stored -16 gives 16
            // and a stored 0 gives 12.
            this.fontSize = fSize;

            // Starting with Revit 2022, text is twice the intended size,
            // due to the 'w:docGrid w:lineRule="auto" w:linesPerPage="45"' element in the header.
            //
            // This addresses the issue. However, windows GDI actually properly deals with the
            // issue, so other stuff is affected.
            this.Height = 92;
        }

        public SKFont Font => font;

        public string FontName => fontName;

        public float FontSize => fontSize;

        /// <summary>
        /// Builds a font straight from a face name and em size without reading a record.
        /// </summary>
        public LogFont(string Facename, int emSize)
        {
            SKTypeface font = SKTypeface.FromFamilyName(Facename);
            this.font = new SKFont(font ?? SKTypeface.Default, emSize, 1.0f, 0.0f);
            this.fontName = Facename;
            this.fontSize = emSize;

            // Starting with Revit 2022, text is twice the intended size,
            // due to the 'w:docGrid w:lineRule="auto" w:linesPerPage="45"' element in the header.
            //
            // This addresses the issue. However, windows GDI actually properly deals with the
            // issue, so other stuff is affected.
            this.Height = 92;
        }

        public void Render(EMFImage emf)
        {
            // Every selection replaces the canvas font and marks it immutable.
            emf.Font = Font;
            emf.fontIsImmutable = true;
        }

        public override string ToString()
        {
            return $"LogFont = {fontName}, {fontSize}, {(IsBold ? "Bold" : "Regular")}";
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (obj is LogFont other)
            {
                return Equals(other);
            }

            return base.Equals(obj);
        }

        public bool Equals(LogFont other)
        {
            if (other == null)
            {
                return false;
            }

            // Equality looks only at face name, size, bold and italic; underline, strikeout,
            // charset and the other fields are ignored.
            return fontName == other.fontName && 
                fontSize == other.fontSize &&
                IsBold == other.IsBold && 
                IsItalic == other.IsItalic;

        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Any exception from disposing the font is swallowed, so Dispose does not throw from
            // here.
            if (font != null) 
            {
                try
                {
                    font.Dispose();
                }
                catch
                {
                }
            }
        }
    }
}
