/*
 * Names the record kinds of an EMF spool file by the numbers that the spool format writes, from 1
 * to 21.
 */
namespace EVRALIX.Draw.EMF.GDI.SpoolRecords
{
    /// <summary>
    /// EMF spool record types ([MS-EMFSPOOL] 2.1.1).
    /// </summary>
    public enum EMRI_RecordType
    {
        EMRI_METAFILE = 1,
        EMRI_ENGINE_FONT = 2,
        EMRI_DEVMODE = 3,
        EMRI_TYPE1_FONT = 4,
        EMRI_PRESTARTPAGE = 5,
        EMRI_DESIGNVECTOR = 6,
        EMRI_SUBSET_FONT = 7,
        EMRI_DELTA_FONT = 8,
        EMRI_FORM_METAFILE = 9,
        EMRI_BW_METAFILE = 10,
        EMRI_BW_FORM_METAFILE = 11,
        EMRI_METAFILE_DATA = 12,
        /// <summary>
        /// The values run on without gaps, so each number must stay as written to match spool data.
        /// </summary>
        EMRI_METAFILE_EXT = 13,
        EMRI_BW_METAFILE_EXT = 14,
        EMRI_ENGINE_FONT_EXT = 15,
        EMRI_TYPE1_FONT_EXT = 16,
        EMRI_DESIGNVECTOR_EXT = 17,
        EMRI_SUBSET_FONT_EXT = 18,
        EMRI_DELTA_FONT_EXT = 19,
        EMRI_PS_JOB_DATA = 20,
        EMRI_EMBED_FONT_EXT = 21
    }
}
