using System;
using System.Reflection;

using EVRALIX.Enums;

namespace EVRALIX.DataConverters.ATEasyCDN
{
	/// <summary>
	/// This enumeration describes when root failures are added to the repair instructions.
	/// </summary>
	public enum RootFailuresCondition
	{
        /// <summary>
        /// Represents the Never enumeration.
        /// </summary>
        [StringValue("Never"), Description("Never")]
        Never,

        /// <summary>
        /// Represents the Multiple Only enumeration.
        /// </summary>
        [StringValue("MultipleOnly"), Description("Multiple Only")]
        MultipleOnly,

        /// <summary>
        /// Represents the Always enumeration.
        /// </summary>
        [StringValue("Always"), Description("Always")]
        Always
	}

    /// <summary>
    /// This class contains extension methods for RootFailuresCondition.
    /// </summary>
    public static class RootFailuresConditionExtensions
    {
        /// <summary>
        /// Returns the xml string.
        /// </summary>
        public static string ToXmlString(this RootFailuresCondition val)
        {
            // Looks up the enum field by name to read its StringValue attribute; a value with no
            // named field, such as a cast integer, gives an empty string.
            FieldInfo? fi = val.GetType().GetField(val.ToString());

            if (fi == null)
                return string.Empty;

            StringValueAttribute[] attributes = (StringValueAttribute[])fi.GetCustomAttributes(typeof(StringValueAttribute), false);
 
            if (attributes.Length > 0)
                return attributes[0].StringValue;
            else
                return string.Empty;
        }

        /// <summary>
        /// Returns the display string.
        /// </summary>
        public static string ToDescription(this RootFailuresCondition val)
        {
            FieldInfo? fi = val.GetType().GetField(val.ToString());

            if (fi == null)
                return string.Empty;

            DescriptionAttribute[] attributes = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);
 
            if (attributes.Length > 0)
                return attributes[0].Description;
            else
                return string.Empty;
        }
    }

    public class RootFailuresConditionClass
    {
        /// <summary>
        /// Creates a RootFailuresCondition based on the xml string.
        /// </summary>
        /// <param name="val">The xml string.</param>
        /// <returns>A RootFailuresCondition</returns>
        public static RootFailuresCondition ParseString(string val)
        {
            // Matches on the XML string exactly and case-sensitively; unknown or empty text falls
            // back to Never.
            foreach (RootFailuresCondition value in Enum.GetValues(typeof(RootFailuresCondition)))
            {
                if (value.ToXmlString().Equals(val))
                {
                    return value;
                }
            }

            return RootFailuresCondition.Never;
        }
    }
}
