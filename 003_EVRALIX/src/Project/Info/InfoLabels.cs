/*
 * Holds fixed English captions and descriptions, kept as static readonly fields of an internal
 * class and so readable only within this assembly.
 */
using System;

namespace EVRALIX.Project.Info
{
    class InfoLabels
    {
        /// <summary>
        /// Fields pair by name: every ...Label here except DescLabel has a ...Desc holding its
        /// longer text, and each comes in an Object and a Repair form or a Test form.
        /// </summary>
        public static readonly string ObjectNameLabel = "Object Name";
        public static readonly string RepairNameLabel = "Repair Item";
        public static readonly string ObjectNameDesc = "The name of the object.";
        public static readonly string RepairNameDesc = "The name of the repair item.";

        /// <summary>
        /// IDCategory has no Label or Desc partner.
        /// </summary>
        public static readonly string IDCategory = "Identification";

        public static readonly string ObjectContextLabel = "Object Context";
        public static readonly string RepairContextLabel = "Repair Context";

        public static readonly string ObjectContextDesc = "The hierarchical context of the object.";
        public static readonly string RepairContextDesc = "The hierarchical context of the repair item.";

        public static readonly string TestNameLabel = "Test Name";
        public static readonly string TestNameDesc = "The name of the test.";

        public static readonly string TestGroupLabel = "Test Group";
        public static readonly string TestGroupDesc = "The name of the test group that contains the test.";

        public static readonly string DescLabel = "Description";
    }
}
