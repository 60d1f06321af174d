using EVRALIX.Enums;
using System;

namespace EVRALIX.Workbench.Defaults
{
    /// <summary>
    /// Format of bulleted list items.
    /// </summary>
    [Flags]
    public enum BulletedListFormat
    {
        /// <summary>
        /// Display nothing.
        /// </summary>
        [DisplayValue("DisplayNothing")]
        [StringValue("None")]
        None = 0x0000000,

        /// <summary>
        /// Display only repair items.
        /// </summary>
        [DisplayValue("Display only repair items.")]
        [StringValue("RepairItems")]
        RepairItems = 0x0000001,

        /// <summary>
        /// Display only root failures.
        /// </summary>
        [DisplayValue("Display only root failures.")]
        [StringValue("RootFailures")]
        RootFailures = 0x0000002,

        /// <summary>
        /// Dislay only repair objects.
        /// </summary>
        [DisplayValue("Display only repair objects.")]
        [StringValue("RepairObjects")]
        RepairObjects = 0x0000004,

        /// <summary>
        /// Display repair items and root failures.
        /// </summary>
        [DisplayValue("Display only repair items and root failures.")]
        [StringValue("ItemsAndFailures")]
        ItemsAndFailures = RepairItems | RootFailures,

        /// <summary>
        /// Display root failures and repair objects.
        /// </summary>
        [DisplayValue("Display only repair objects and root failures.")]
        [StringValue("ObjectsAndFailures")]
        ObjectsAndFailures = RepairObjects | RootFailures,

        /// <summary>
        /// Display repair items and repair objects.
        /// </summary>
        [DisplayValue("Display only repair items and repair objects.")]
        [StringValue("ItemsAndObjects")]
        ItemsAndObjects = RepairItems | RepairObjects,

        /// <summary>
        /// Display repair items, repair objects, and root failures.
        /// </summary>
        [DisplayValue("Display all repair details.")]
        [StringValue("All")]
        All = RepairItems | RepairObjects | RootFailures,
    }
}
