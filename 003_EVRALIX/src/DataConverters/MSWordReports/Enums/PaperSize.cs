namespace EVRALIX.DataConverters.MSWordReports.Enums
{
    /// <summary>
    /// Enum containing the known paper sizes.
    /// </summary>
    public enum PaperSize
    {
        /// <summary>
        /// For paper that is 10 in. x 14 in.
        /// </summary>
        Paper10x14 = 0,

        /// <summary>
        /// For paper that is 11 in. x 17 in.
        /// </summary>
        Paper11x17 = 1,

        /// <summary>
        /// For paper that is 8.5 in. x 11 in.
        /// </summary>
        PaperLetter = 2,

        /// <summary>
        /// For paper that is 8.5 in. x 11 in.
        /// </summary>
        PaperLetterSmall = 3,

        /// <summary>
        /// For paper that is 8.5 in. x 14 in.
        /// </summary>
        PaperLegal = 4,

        /// <summary>
        /// For paper that is 7.25 in. x 10.15 in.
        /// </summary>
        PaperExecutive = 5,

        /// <summary>
        /// For paper that is 297 mm. x 420 mm.
        /// </summary>
        PaperA3 = 6,

        /// <summary>
        /// For paper that is 210 mm. x 297 mm.
        /// </summary>
        PaperA4 = 7,

        /// <summary>
        /// For paper that is 210 mm. x 297 mm.
        /// </summary>
        PaperA4Small = 8,

        /// <summary>
        /// For paper that is 148 mm. x 210 mm.
        /// </summary>
        PaperA5 = 9,

        /// <summary>
        /// For paper that is 250 mm. x 353 mm.
        /// </summary>
        PaperB4 = 10,

        /// <summary>
        /// For paper that is 176 mm. x 250 mm.
        /// </summary>
        PaperB5 = 11,

        /// <summary>
        /// For paper that is 17 in. x 22 in.
        /// </summary>
        PaperCSheet = 12,

        /// <summary>
        /// For paper that is 22 in. x 34 in.
        /// </summary>
        PaperDSheet = 13,

        /// <summary>
        /// For paper that is 34 in. x 44 in.
        /// </summary>
        PaperESheet = 14,

        /// <summary>
        /// For German legal fanfold paper that is 8.5 in. x 13 in.
        /// </summary>
        PaperFanfoldLegalGerman = 15,

        /// <summary>
        /// For German standard fanfold paper that is 8.5 in. x 12 in.
        /// </summary>
        PaperFanfoldStdGerman = 16,

        /// <summary>
        /// For US standard fanfold paper that is 14.875 in. x 11 in.
        /// </summary>
        PaperFanfoldUS = 17,

        /// <summary>
        /// For paper that is 8.5 in. x 13 in.
        /// </summary>
        PaperFolio = 18,

        /// <summary>
        /// For paper that is 11 in. x 17 in.
        /// </summary>
        PaperLedger = 19,

        /// <summary>
        /// For paper that is 8.5 in. x 11 in.
        /// </summary>
        PaperNote = 20,

        /// <summary>
        /// For paper that is 215 mm. x 275 mm.
        /// </summary>
        PaperQuarto = 21,

        /// <summary>
        /// For paper that is 5.5 in. x 8.5 in.
        /// </summary>
        PaperStatement = 22,

        /// <summary>
        /// For paper that is 11 in. x 17 in.
        /// </summary>
        PaperTabloid = 23,

        /// <summary>
        /// For envelopes that are 3.875 in. x 8.875 in.
        /// </summary>
        PaperEnvelope9 = 24,

        /// <summary>
        /// For envelopes that are 4.125 in. x 9.5 in.
        /// </summary>
        PaperEnvelope10 = 25,

        /// <summary>
        /// For envelopes that are 4.5 in. x 10.375 in.
        /// </summary>
        PaperEnvelope11 = 26,

        /// <summary>
        /// For envelopes that are 4.75 in. x 11 in.
        /// </summary>
        PaperEnvelope12 = 27,

        /// <summary>
        /// For envelopes that are 5 in. x 11.5 in.
        /// </summary>
        PaperEnvelope14 = 28,

        /// <summary>
        /// For envelopes that are 250 mm. x 353 mm.
        /// </summary>
        PaperEnvelopeB4 = 29,

        /// <summary>
        /// For envelopes that are 176 mm. x 250 mm.
        /// </summary>
        PaperEnvelopeB5 = 30,

        /// <summary>
        /// For envelopes that are 176 mm. x 125 mm.
        /// </summary>
        PaperEnvelopeB6 = 31,

        /// <summary>
        /// For envelopes that are 324 mm. x 458 mm.
        /// </summary>
        PaperEnvelopeC3 = 32,

        /// <summary>
        /// For envelopes that are 229 mm. x 324 mm.
        /// </summary>
        PaperEnvelopeC4 = 33,

        /// <summary>
        /// For envelopes that are 162 mm. x 229 mm.
        /// </summary>
        PaperEnvelopeC5 = 34,

        /// <summary>
        /// For envelopes that are 114 mm. x 162 mm.
        /// </summary>
        PaperEnvelopeC6 = 35,

        /// <summary>
        /// For envelopes that are 114 mm. x 229 mm.
        /// </summary>
        PaperEnvelopeC65 = 36,

        /// <summary>
        /// For envelopes that are 110 mm. x 220 mm.
        /// </summary>
        PaperEnvelopeDL = 37,

        /// <summary>
        /// For envelopes that are 3.5 in. x 13.48 in.
        /// </summary>
        PaperEnvelopeItaly = 38,

        /// <summary>
        /// For envelopes that are 3.875 in. x 7.5 in.
        /// </summary>
        PaperEnvelopeMonarch = 39,

        /// <summary>
        /// For envelopes that are 3.625 in. x 6.5 in.
        /// </summary>
        PaperEnvelopePersonal = 40,

        /// <summary>
        /// For a custom paper size.
        /// </summary>
        PaperCustom = 41,
    }  // end  public enum PaperSize
}
