namespace EVRALIX.Draw.EMF.GDI.BitmapRecords
{
    /// <summary>
    /// PANOSE Font Description is a method of classifying fonts so that fonts with similar details can be paired.
    /// </summary>
    public class Panose
    {
        /// <summary>
        /// FamilyType defines the kind of font described by the font file. If this value is PAN_FAMILY_TEXT_DISPLAY, 
        /// all 10 fields in the panose structure are valid. If FamilyType is any other value, then the serif style 
        /// through the latin vertical weight fields are valid.
        /// </summary>
        public FamilyType FamilyType { get; set; }

        /// <summary>
        /// SerifStyle describes the type of serif for the font.
        /// </summary>
        public SerifType SerifStyle { get; set; }

        /// <summary>
        /// Weight describes the weight of the glyphs in the font. For non-text fonts, this is the stroke weight (lightness 
        /// or boldness) of the lines in the symbol set.
        /// </summary>
        public FontWeight Weight { get; set; }

        /// <summary>
        /// Proportion describes how the glyph widths relate to each other. For instance, text fonts can have monospaced, 
        /// modern, or old style proportions.
        /// </summary>
        public FontProportion Proportion { get; set; }

        /// <summary>
        /// Contrast describes the weight of vertical strokes compared to horizontal strokes in the glyphs of the font.
        /// </summary>
        public Contrast Contrast { get; set; }

        /// <summary>
        /// StrokeVariation describes whether there is a rolling variation from thin-to-thick in the strokes of the 
        /// glyphs in the font.
        /// </summary>
        public StrokeVariation StrokeVariation { get; set; }

        /// <summary>
        /// ArmStyle describes the angles of the ends of the strokes of the glyphs in the font.
        /// </summary>
        public ArmStyle ArmStyle { get; set; }

        /// <summary>
        /// Letterform describes the various aspects of the structure of the glyphs in the font.
        /// </summary>
        public Letterform Letterform { get; set; }

        /// <summary>
        /// Midline describes how the bounding box of the glyphs pertains to the midline of the glyphs in the font. It 
        /// also describes whether there are exaggerated ascenders or descenders compared to the x-height of the font.
        /// </summary>
        public Midline Midline { get; set; }

        /// <summary>
        /// XHeight describes the x-height of the font.
        /// </summary>
        public XHeight XHeight { get; set; }

        /// <summary>
        /// Reads the ten one-byte classification fields in record order; exactly 10 bytes are
        /// consumed.
        /// </summary>
        public Panose(EMFReader reader)
        {
            // All ten bytes are read whatever FamilyType says about which later fields are valid.
            FamilyType = (FamilyType)reader.ReadByte();
            SerifStyle = (SerifType)reader.ReadByte();
            // Weight reuses FontWeight, but here it is a one-byte classification value, not the
            // 4-byte LOGFONT weight.
            Weight = (FontWeight)reader.ReadByte();
            Proportion = (FontProportion)reader.ReadByte();
            Contrast = (Contrast)reader.ReadByte();
            StrokeVariation = (StrokeVariation)reader.ReadByte();
            ArmStyle = (ArmStyle)reader.ReadByte();
            Letterform = (Letterform)reader.ReadByte();
            Midline = (Midline)reader.ReadByte();
            XHeight = (XHeight)reader.ReadByte();
        }
    }
}
