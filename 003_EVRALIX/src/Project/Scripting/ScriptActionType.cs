/*
 * Declares the script action kinds, each with an explicit number, a serialization string and a
 * readable label. The extension methods in ScriptActionTypeExtensions read these strings through
 * reflection.
 */
using System;
using System.ComponentModel;

using EVRALIX.Enums;

namespace EVRALIX.Project.Scripting
{
    /// <summary>
    /// The numbers are set by hand, so reordering or inserting members leaves each existing value
    /// unchanged.
    /// </summary>
    public enum ScriptActionType : int
    {
        /// <summary>
        /// Zero is the default for an unset field, and the parsers return this value when no string
        /// matches.
        /// </summary>
        [StringValue("Unknown")]
        [DisplayValue("Unknown")]
        Unknown = 0,
        [StringValue("TestDescriptionType")]
        [DisplayValue("Guided Troubleshouting Test Description Type")]
        TestDescriptionType = 1,
        [StringValue("FaultGroupDescriptionType")]
        [DisplayValue("Guided Troubleshouting Fault Group Description Type")]
        FaultGroupDescriptionType = 2,
        [StringValue("Panel")]
        [DisplayValue("Panel Reference")]
        Panel = 3,
        [StringValue("ViewList")]
        [DisplayValue("View Layout")]
        ViewList = 4,
        [StringValue("ViewRule")]
        [DisplayValue("View Rule")]
        ViewRule = 5,
        [StringValue("Lock")]
        [DisplayValue("Lock Reference")]
        Lock = 6,
        [StringValue("Document")]
        [DisplayValue("Document Reference")]
        Document = 7,
        [StringValue("Method")]
        [DisplayValue("Method Reference")]
        Method = 8,
    }
}
