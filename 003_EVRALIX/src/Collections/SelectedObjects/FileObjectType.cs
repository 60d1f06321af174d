/*
 * Names fifteen file kinds as ints 0 through 14. Each member is tagged with two attributes from
 * EVRALIX.Enums: a StringValue that, for every member, repeats the member name, and a DisplayValue
 * holding a longer readable label. The two attribute texts are set separately per member, so
 * changing one does not change the other.
 */
using EVRALIX.Enums;

namespace EVRALIX.Collections.SelectedObjects
{
    public enum FileObjectType : int
    {
        /// <summary>
        /// Unknown is 0, so default(FileObjectType) and an unset field read as Unknown.
        /// </summary>
        [StringValue("Unknown")]
        [DisplayValue("Unknown")]
        Unknown = 0,
        [StringValue("DiagnosticFile")]
        [DisplayValue("Diagnostic File (Xml)")]
        DiagnosticFile = 1,
        [StringValue("DesignFile")]
        [DisplayValue("Design Data")]
        DesignFile = 2,
        [StringValue("ThumbnailImage")]
        [DisplayValue("Thumbnail Image")]
        ThumbnailImage = 3,
        [StringValue("ConfigurationFile")]
        [DisplayValue("EVRALIX Workbench Configuration File")]
        ConfigurationFile = 4,
        [StringValue("ImageView")]
        [DisplayValue("Image View")]
        ImageView = 5,
        [StringValue("PDFView")]
        [DisplayValue("PDF VIew")]
        PDFView = 6,
        [StringValue("Overlay")]
        [DisplayValue("Image Overlay")]
        Overlay = 7,
        [StringValue("LimitsFile")]
        [DisplayValue("Test Result Limits Definition File")]
        LimitsFile = 8,
        [StringValue("ReferenceDocument")]
        [DisplayValue("Reference Document")]
        ReferenceDocument = 9,
        /// <summary>
        /// PDF through TXT are four procedure document formats whose DisplayValue labels differ
        /// only in the format name.
        /// </summary>
        [StringValue("PDF")]
        [DisplayValue("PDF Test or Repair Procedure")]
        PDF = 10,
        [StringValue("DOCX")]
        [DisplayValue("MS Word Test or Repair Procedure")]
        DOCX = 11,
        [StringValue("RTF")]
        [DisplayValue("Rich Text Test or Repair Procedure")]
        RTF = 12,
        [StringValue("TXT")]
        [DisplayValue("Text Test or Repair Procedure")]
        TXT = 13,
        [StringValue("MessageIcon")]
        [DisplayValue("Custom Messsage Icon")]
        MessageIcon = 14
    }
}
