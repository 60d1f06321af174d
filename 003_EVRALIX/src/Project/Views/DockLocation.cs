/*
 * Converts DockLocation values to and from their XML text, which is read from each member's
 * StringValueAttribute, and maps them onto the docking library's DockAlignment and DockState.
 * ParseString finds a member by comparing its ToXmlString result with the input, so the attribute
 * text is what round-trips through XML.
 */
using EVRALIX.Docking;
using EVRALIX.Enums;

using System;
using System.Reflection;

namespace EVRALIX.Project.Views
{
    /// <summary>
    /// docking locations
    /// this routine is required in C# in order to ensure that the enum items are as needed
    /// </summary>
    public static class DockLocationExtensions
    {
        public static string ToXmlString(this DockLocation val)
        {
            // Looks up the enum field named by the value. A value that is not a defined member,
            // such as an integer cast to DockLocation, has no field, so an empty string is
            // returned.
            FieldInfo enumInfo = val.GetType().GetField(val.ToString());
            if (enumInfo == null)
                return string.Empty;
            // Only the first StringValueAttribute is used. A member with no such attribute yields
            // an empty string.
            StringValueAttribute[] attributes = (StringValueAttribute[])enumInfo.GetCustomAttributes(typeof(StringValueAttribute), false);
            if (attributes.Length == 0)
                return "";
            return attributes[0].StringValue;
        }

        /// <summary>
        /// translates value to corresponding docking alignment
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public static DockAlignment ToDockAlignment(this DockLocation val)
        {
            // Only the four corner locations choose a vertical alignment. Every other location,
            // including Document, Float and the middle sides, falls through to Left.
            switch (val)
            {
                case DockLocation.TopLeft:
                case DockLocation.TopRight:
                    return DockAlignment.Top;
                case DockLocation.BottomLeft:
                case DockLocation.BottomRight:
                    return DockAlignment.Bottom;
                default:
                    return DockAlignment.Left;
            }
        }

        /// <summary>
        /// translates value to corresponding dock state
        /// </summary>
        /// <param name="val"></param>
        /// <param name="AutoHide"></param>
        /// <returns></returns>
        public static DockState ToDockState(this DockLocation val, bool AutoHide)
        {
            // Corner and middle positions collapse onto their side, so TopLeft with AutoHide set
            // gives AutoHideLeft. Document and Float ignore AutoHide, and any location not listed
            // becomes Hidden.
            switch (val)
            {
                case DockLocation.Document:
                    return DockState.Document;
                case DockLocation.Top:
                    if (AutoHide)
                        return DockState.AutoHideTop;
                    return DockState.DockTop;
                case DockLocation.Left:
                case DockLocation.TopLeft:
                case DockLocation.MiddleLeft:
                case DockLocation.BottomLeft:
                    if (AutoHide)
                        return DockState.AutoHideLeft;
                    return DockState.DockLeft;
                case DockLocation.Bottom:
                    if (AutoHide)
                        return DockState.AutoHideBottom;
                    return DockState.DockBottom;
                case DockLocation.Right:
                case DockLocation.TopRight:
                case DockLocation.MiddleRight:
                case DockLocation.BottomRight:
                    if (AutoHide)
                        return DockState.AutoHideRight;
                    return DockState.DockRight;
                case DockLocation.Float:
                    return DockState.Float;
                default:
                    return DockState.Hidden;
            }
        }
    }

    public class DockLocationClass
    {
        public static DockLocation ParseString(string val)
        {
            // Scans the members in enum order and returns the first whose XML text matches
            // exactly, with case counting. Null or unknown input falls back to Document.
            foreach (DockLocation b in Enum.GetValues(typeof(DockLocation)))
            {
                if (b.ToXmlString().Equals(val))
                    return b;
            }
            return DockLocation.Document;
        }

    }

}
