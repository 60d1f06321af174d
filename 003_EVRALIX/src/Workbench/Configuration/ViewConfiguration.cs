/*
 * Holds per-view feature switches with their defaults, and sorts ViewRights values by reading
 * marker attributes on their enum members. The constructor is the only place defaults are set, so
 * callers change single flags afterwards. Both extension methods use the same lookup: the enum
 * value's name selects its declared field, and that field's attribute supplies the answer.
 */
using System.Reflection;

namespace EVRALIX.Workbench.Configuration
{
    public class ViewConfiguration
    {
        #region Properties

        /// <summary>
        /// Default: true.
        /// </summary>
        public bool AllowAlternativeViews { get; set; }

        /// <summary>
        /// Default: true.
        /// </summary>
        public bool AllowChangeViews { get; set; }

        /// <summary>
        /// Default: true.
        /// </summary>
        public bool AllowChangeDefaultView { get; set; }

        /// <summary>
        /// Default: true.
        /// </summary>
        public bool AllowOpenViewInNewWindow { get; set; }

        /// <summary>
        /// Default: true.
        /// </summary>
        public bool AllowChangeAlternativeViewListType { get; set; }

        /// <summary>
        /// Default: true.
        /// </summary>
        public bool ShowToolTipsButton { get; set; }

        /// <summary>
        /// Default: false.
        /// </summary>
        public bool ShowToolTips { get; set; }

        /// <summary>
        /// Default: true.
        /// </summary>
        public bool ShowSearch { get; set; }

        /// <summary>
        /// Default: false.
        /// </summary>
        public bool ShowFullScreenButton { get; set; }


        #endregion
        /// <summary>
        /// These defaults must match the summaries above; object initializers run after this
        /// constructor, so they override these values.
        /// </summary>
        public ViewConfiguration()
        {            
            this.AllowAlternativeViews = true;
            this.AllowChangeViews=true;
            this.AllowChangeDefaultView = true;
            this.AllowOpenViewInNewWindow=true;
            this.AllowChangeAlternativeViewListType=true;
            this.ShowToolTipsButton = true;
            this.ShowToolTips = false;
            this.ShowSearch = true;
            this.ShowFullScreenButton = false;
        }
    }
    /// <summary>
    /// Define which Gui Component is part of Workbench 5 or 4.
    /// </summary>
    public static class ViewRightsClass
    {
        public static bool IsWorkbench5(this ViewRights val)
        {
            // The value's name finds its declared field; an undefined value such as 42 prints as
            // "42", no field matches, and the result is false.
            FieldInfo? fi = val.GetType().GetField(val.ToString());
            if (fi == null) { return false; }
            IsWorkbench5Attribute[] attributes = (IsWorkbench5Attribute[])fi.GetCustomAttributes(typeof(IsWorkbench5Attribute), false) ?? new IsWorkbench5Attribute[0];
            // Only the first attribute is read; a member without the attribute counts as not part
            // of Workbench 5.
            if (attributes.Length > 0)
                return attributes[0].IsWorkbench5;
            return false;
        }
        public static bool IsWorkbench4(this ViewRights val)
        {
            // Same lookup as IsWorkbench5 but with the Workbench 4 attribute, so a member can be
            // marked for either, both or neither.
            FieldInfo? fi = val.GetType().GetField(val.ToString());
            if (fi == null) { return false; }
            IsWorkbench4Attribute[] attributes = (IsWorkbench4Attribute[])fi.GetCustomAttributes(typeof(IsWorkbench4Attribute), false) ?? new IsWorkbench4Attribute[0];
            if (attributes.Length > 0)
                return attributes[0].IsWorkbench4;
            return false;
        }
    }
}
