/*
 * Holds the layout settings of a document or section: margins, page size, orientation,
 * header/footer rules, columns and line numbering. Choosing a PaperSize, through the property or
 * SetPaperSize, also overwrites PageWidth and PageHeight with that size's fixed pair, always with
 * the narrower side as width. The two header/footer flags are read when template headers and
 * footers are copied into a new section.
 */
using EVRALIX.DataConverters.MSWordReports.Enums;

namespace EVRALIX.DataConverters.MSWordReports.DataFields
{
    public class PageSetup
    {
        /// <summary>
        /// Margins are stored as given; nothing here checks them against PageWidth or PageHeight.
        /// </summary>
        public float TopMargin { get; set; }

        public float BottomMargin { get; set; }

        public float LeftMargin { get; set; }

        public float RightMargin { get; set; }

        public float Gutter { get; set; }

        /// <summary>
        /// Starts at 0, not at the Letter width: the _paperSize initializer does not run
        /// SetPaperSize, so width and height stay 0 until a paper size is assigned.
        /// </summary>
        public float PageWidth { get; set; }

        public float PageHeight { get; set; }

        /// <summary>
        /// SetPaperSize does not read Orientation, so a landscape setting does not swap the width
        /// and height it writes.
        /// </summary>
        public PageOrientation Orientation { get; set; }

        public PaperTray PaperTray { get; set; }

        public VerticalAlignment VerticalAlignment { get; set; }

        public bool MirrorMargins { get; set; }

        public float HeaderDistance { get; set; }

        public float FooterDistance { get; set; }

        /// <summary>
        /// When headers or footers are copied, this is taken from the template section's setup, and
        /// it then decides whether even-page entries are copied too.
        /// </summary>
        public bool OddAndEvenPagesHeaderFooter { get; set; }

        /// <summary>
        /// When this is set on the template section, its first-page header and footer are copied as
        /// well as the primary ones.
        /// </summary>
        public bool DifferentFirstPageHeaderFooter { get; set; }

        public bool SuppressEndnotes { get; set; }

        /// <summary>
        /// default letter size
        /// </summary>
        PaperSize _paperSize = PaperSize.PaperLetter;

        public PaperSize PaperSize
        {
            get { return _paperSize; }
            // Assigns the field and then calls SetPaperSize, which assigns it again and resets
            // both page dimensions; any custom width or height set earlier is lost.
            set
            {
                _paperSize = value;
                SetPaperSize(value);
            }
        }

        /// <summary>
        /// Calling this directly has the same effect as the property setter.
        /// </summary>
        public void SetPaperSize(PaperSize size)
        {
            this._paperSize = size;
            // A value not listed below still becomes the stored PaperSize, but PageWidth and
            // PageHeight keep whatever they held.
            switch (size)
            {
                // The pairs read as points at 72 per inch: Letter gives 8.5 × 72 = 612 wide by 11
                // × 72 = 792 high.
                case PaperSize.PaperLetter:
                    this.PageWidth = 612;
                    this.PageHeight = 792;
                    break;
                case PaperSize.PaperLegal:
                    this.PageWidth = 612;
                    this.PageHeight = 1008;
                    break;
                // A4 at 210 × 297 mm converts as 210 / 25.4 × 72 ≈ 595 and 297 / 25.4 × 72 ≈ 842.
                case PaperSize.PaperA4:
                    this.PageWidth = 595;
                    this.PageHeight = 842;
                    break;
                case PaperSize.PaperA5:
                    this.PageWidth = 420;
                    this.PageHeight = 595;
                    break;
                case PaperSize.PaperTabloid:
                    this.PageWidth = 792;
                    this.PageHeight = 1224;
                    break;
                case PaperSize.PaperA3:
                    this.PageWidth = 842;
                    this.PageHeight = 1191;
                    break;
                // Several sizes share a pair, so the dimensions alone cannot tell them apart:
                // LetterSmall and FanfoldUS match Letter.
                case PaperSize.PaperLetterSmall:
                    this.PageWidth = 612;
                    this.PageHeight = 792;
                    break;
                case PaperSize.PaperB4:
                    this.PageWidth = 729;
                    this.PageHeight = 1032;
                    break;
                case PaperSize.PaperB5:
                    this.PageWidth = 516;
                    this.PageHeight = 729;
                    break;
                case PaperSize.PaperCSheet:
                    this.PageWidth = 1224;
                    this.PageHeight = 1584;
                    break;
                case PaperSize.PaperDSheet:
                    this.PageWidth = 1584;
                    this.PageHeight = 2448;
                    break;
                case PaperSize.PaperESheet:
                    this.PageWidth = 2448;
                    this.PageHeight = 3168;
                    break;
                // Both German fanfold sizes take the Legal pair, 612 by 1008.
                case PaperSize.PaperFanfoldLegalGerman:
                    this.PageWidth = 612;
                    this.PageHeight = 1008;
                    break;
                case PaperSize.PaperFanfoldStdGerman:
                    this.PageWidth = 612;
                    this.PageHeight = 1008;
                    break;
                case PaperSize.PaperFanfoldUS:
                    this.PageWidth = 612;
                    this.PageHeight = 792;
                    break;
                case PaperSize.PaperFolio:
                    this.PageWidth = 612;
                    this.PageHeight = 936;
                    break;
                case PaperSize.PaperLedger:
                    this.PageWidth = 792;
                    this.PageHeight = 1224;
                    break;
                case PaperSize.PaperNote:
                    this.PageWidth = 540;
                    this.PageHeight = 720;
                    break;
                case PaperSize.PaperQuarto:
                    this.PageWidth = 610;
                    this.PageHeight = 780;
                    break;
                case PaperSize.PaperStatement:
                    this.PageWidth = 396;
                    this.PageHeight = 612;
                    break;
                case PaperSize.PaperEnvelope9:
                    this.PageWidth = 324;
                    this.PageHeight = 648;
                    break;
                case PaperSize.PaperEnvelope10:
                    this.PageWidth = 419;
                    this.PageHeight = 729;
                    break;
                case PaperSize.PaperEnvelope11:
                    this.PageWidth = 648;
                    this.PageHeight = 864;
                    break;
                case PaperSize.PaperEnvelope12:
                    this.PageWidth = 648;
                    this.PageHeight = 936;
                    break;
                case PaperSize.PaperEnvelope14:
                    this.PageWidth = 648;
                    this.PageHeight = 1008;
                    break;
                case PaperSize.PaperEnvelopeB4:
                    this.PageWidth = 729;
                    this.PageHeight = 1032;
                    break;
                case PaperSize.PaperEnvelopeB5:
                    this.PageWidth = 516;
                    this.PageHeight = 729;
                    break;
                case PaperSize.PaperEnvelopeB6:
                    this.PageWidth = 360;
                    this.PageHeight = 648;
                    break;
                case PaperSize.PaperEnvelopeC3:
                    this.PageWidth = 1224;
                    this.PageHeight = 1584;
                    break;
                case PaperSize.PaperEnvelopeC4:
                    this.PageWidth = 648;
                    this.PageHeight = 912;
                    break;
                // Envelope C5 and C65 repeat the Envelope9 pair, 324 by 648.
                case PaperSize.PaperEnvelopeC5:
                    this.PageWidth = 324;
                    this.PageHeight = 648;
                    break;
                case PaperSize.PaperEnvelopeC6:
                    this.PageWidth = 288;
                    this.PageHeight = 432;
                    break;
                case PaperSize.PaperEnvelopeC65:
                    this.PageWidth = 324;
                    this.PageHeight = 648;
                    break;
                case PaperSize.PaperEnvelopeDL:
                    this.PageWidth = 312;
                    this.PageHeight = 624;
                    break;
                case PaperSize.PaperEnvelopeItaly:
                    this.PageWidth = 312;
                    this.PageHeight = 652;
                    break;
                case PaperSize.PaperEnvelopeMonarch:
                    this.PageWidth = 279;
                    this.PageHeight = 540;
                    break;
                case PaperSize.PaperEnvelopePersonal:
                    this.PageWidth = 261;
                    this.PageHeight = 468;
                    break;
            }

        }

        /// <summary>
        /// Unless changed, a new setup starts its section on a new page.
        /// </summary>
        public SectionStart SectionStart { get; set; } = SectionStart.SectionNewPage;

        public bool TwoPagesOnOne { get; set; }

        public bool GutterOnTop { get; set; }

        /// <summary>
        /// Each PageSetup gets its own LineNumbering and TextColumns instances, so changing one
        /// setup's settings does not touch another's.
        /// </summary>
        public LineNumbering LineNumbering { get; set; } = new LineNumbering();

        public float CharsLine { get; set; }

        public float LinesPage { get; set; }

        public TextColumns TextColumns { get; set; } = new TextColumns();

        public bool ShowGrid { get; set; }
    }
}
