using System;
using EVRALIX.Enums;

namespace EVRALIX.Project.Text
{
    /// <summary>
    /// The type of description source defines where the text of the test description should come
    /// from as well as when the description should be rendered.
    /// </summary>
    public enum DescriptionSourceType : byte
    {

        /// <summary>
        /// The description does not use descriptive text during diagnosis.
        /// </summary>
        [StringValue("NotUsed")]
        [DisplayValue("Test description source normally not displayed.")]
        NotUsed = 0,

        /// <summary>
        /// The description will be shown using the default test description using the function, test, and results to
        /// describe the diagnostic test structure embedded within the design.
        /// </summary>
        [StringValue("Default")]
        [DisplayValue("Use default test description.")]
        DefaultDescription = 1,

        /// <summary>
        /// The test description is defined by an attribute assigned to the diagnostic step in the function test setup.
        /// </summary>
        [StringValue("Attribute")]
        [DisplayValue("Use attribute from current diagnostic step.")]
        Attribute = 2,

        /// <summary>
        /// The description is defined by an attribute assigned to another diagnostic test in the design.
        /// </summary>
        [StringValue("DetectionAttribute")]
        [DisplayValue("Use attribute from detection test.")]
        DetectionAttribute = 3,

        /// <summary>
        /// The test description comes from a document referenced by the diagnostic step in the function test setup.
        /// </summary>
        [StringValue("ReferenceDocument")]
        [DisplayValue("Use reference document assigned to current diagnostic step.")]
        ReferenceDocument = 4,

        /// <summary>
        /// The test description is defined by a document reference to another diagnostic test in the design.
        /// </summary>
        [StringValue("DetectionReferenceDocument")]
        [DisplayValue("Use reference document assigned to detection test.")]
        DetectionReferenceDocument = 5,
    }
}
