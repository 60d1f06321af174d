using System;
using EVRALIX.Enums;

namespace EVRALIX.Project.Text
{
    /// <summary>
    /// The TextSourceType defines where the text for the description should come from.
    /// </summary>
    /// <remarks>
    /// The description comes from the identified source and where the attribute or reference does not exist the default description is generated.
    /// </remarks>
    public enum TextSourceType : byte
    {
        /// <summary>
        /// The description should come from default description generated from the function diagram and test associated with the text.
        /// </summary>
        [StringValue("Default")]
        [DisplayValue("Default Description")]
        Default = 0,

        /// <summary>
        /// The text of the description should come from the referenced in a file.
        /// </summary>
        [StringValue("File")]
        [DisplayValue("File Reference")]
        File = 1,

        /// <summary>
        /// The description is specified as text and stored in the project file.
        /// </summary>
        [StringValue("Specified")]
        [DisplayValue("Specified Text")]
        Specified = 2,

        /// <summary>
        /// The description should be loaded from an attribute assigned to the test procedure or results.
        /// </summary>
        [StringValue("Attribute")]
        [DisplayValue("Attribute")]
        Attribute = 3,

        /// <summary>
        /// The description should be loaded from an attribute referenced from another test.
        /// </summary>
        /// <remarks>
        /// Loading the description from be a detection test or import test.
        /// </remarks>
        [StringValue("DetectionAttribute")]
        [DisplayValue("Detection Test Attribute")]
        DetectionAttribute = 4,

        /// <summary>
        /// The description should be loaded from a document associated with the diagnostic test.
        /// </summary>
        [StringValue("ReferenceDocument")]
        [DisplayValue("Reference Document")]
        ReferenceDocument = 5,

        /// <summary>
        /// The description should be loaded from a document associated with a detection test.
        /// </summary>
        [StringValue("DetectionReferenceDocument")]
        [DisplayValue("Detection Test Reference Document")]
        DetectionReferenceDocument = 6,

        /// <summary>
        /// Description is not shown in the interface.
        /// </summary>
        /// <remarks>
        /// Added for version 2.5 to connect with the showAsDescription attribute.
        /// </remarks>
        [StringValue("NotShown")]
        [DisplayValue("Not Shown")]
        NotShown = 7,

    }

}
