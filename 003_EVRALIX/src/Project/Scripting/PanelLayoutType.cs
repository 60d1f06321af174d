/*
 * Int enum of panel layouts, where each member has a StringValue key equal to its name, a
 * DisplayValue label and a Count giving its number of panels, from 1 to 6. No values are given
 * explicitly, so they run 0 to 11 in declaration order, and inserting a member shifts every later
 * value.
 */
using System;

using CommunityToolkit.Mvvm.ComponentModel;

using EVRALIX.Enums;

namespace EVRALIX.Project.Scripting
{
    public enum PanelLayoutType : int
    {
        /// <summary>
        /// SinglePanel is value 0, the default of the type, with a Count of 1.
        /// </summary>
        [StringValue("SinglePanel")]
        [DisplayValue("Single Panel")]
        [Count(1)]
        SinglePanel,
        [StringValue("Layout_2PH")]
        [DisplayValue("2 Panel Horzontal")]
        [Count(2)]
        Layout_2PH,
        [StringValue("Layout_2PV")]
        [DisplayValue("2 Panel Vertical")]
        [Count(2)]
        Layout_2PV,

        [StringValue("Layout_3PH")]
        [DisplayValue("3 Panel Horizontal")]
        [Count(3)]
        Layout_3PH,
        [StringValue("Layout_3PV")]
        [DisplayValue("3 Panel Vertical")]
        [Count(3)]
        Layout_3PV,

        [StringValue("Layout_4PL")]
        [DisplayValue("4 Panels")]
        [Count(4)]
        Layout_4PL,

        /// <summary>
        /// Four five-panel variants follow, each with Count 5, so Count alone does not identify a
        /// layout.
        /// </summary>
        [StringValue("Layout_5P2V3V")]
        [DisplayValue("5 Panels 2x3 Vertical")]
        [Count(5)]
        Layout_5P2V3V,
        [StringValue("Layout_5P3V2V")]
        [DisplayValue("5 Panels 3x2 Vertical")]
        [Count(5)]
        Layout_5P3V2V,
        [StringValue("Layout_5P2H3H")]
        [DisplayValue("5 Panels 2x3 Horizontal")]
        [Count(5)]
        Layout_5P2H3H,
        [StringValue("Layout_5P3H2H")]
        [DisplayValue("5 Panels 3x2 Horizontal")]
        [Count(5)]
        Layout_5P3H2H,

        /// <summary>
        /// The two six-panel layouts close the list; Layout_6PV is value 11.
        /// </summary>
        [StringValue("Layout_6PH")]
        [DisplayValue("6 Panels Horizontal")]
        [Count(6)]
        Layout_6PH,
        [StringValue("Layout_6PV")]
        [DisplayValue("6 Panels Vertical")]
        [Count(6)]
        Layout_6PV,
    }
}
