using System;
using EVRALIX.Enums;

namespace EVRALIX.Project.Design
{
    /// <summary>
    /// Enum a classification item type.
    /// </summary>
    [Flags]
    public enum ClassificationItemType : byte
    {
        /// <summary>
        /// The values are bit flags and can be combined; for example Item | FailureMode is 5. None
        /// is 0 and sets no bit, so HasFlag(None) is always true. The byte base leaves room for
        /// eight flags.
        /// </summary>
        [DisplayValue("None")]
        [StringValue("None")]
        None = 0,

        /// <summary>
        /// Identifies a classification of item nodes.
        /// </summary>
        [DisplayValue("Item")]
        [StringValue("Item")]
        Item = 1,

        /// <summary>
        /// Identifies a classification of function nodes.
        /// </summary>
        [DisplayValue("Function")]
        [StringValue("Function")]
        Function = 2,

        /// <summary>
        /// Identifies a classification of failure mode nodes.
        /// </summary>
        [DisplayValue("Failure Mode")]
        [StringValue("FailureMode")]
        FailureMode = 4,

        /// <summary>
        /// Identifies a classification of test nodes.
        /// </summary>
        [DisplayValue("Tests")]
        [StringValue("Tests")]
        Tests = 8
    }
}
