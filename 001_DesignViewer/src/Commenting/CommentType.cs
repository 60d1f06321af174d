using EVRALIX.Enums;
using System.Reflection;

namespace DesignViewer.Commenting
{
    //
    // Summary:
    //     Type of Comment object.
    public enum CommentType
    {
        //
        // Summary:
        //     Type is Issue.
        [StringValue("issue")]
        Issue = 1,
        //
        // Summary:
        //     Type is Note.
        [StringValue("note")]
        Note = 2,
        //
        // Summary:
        //     Type is Reply.
        [StringValue("reply")]
        Reply = 3,
        //
        // Summary:
        //     Type is Type Unknown.
        Unknown = 0,
        //
        // Summary:
        //     No type set; never written and not offered for selection.
        CommentNone = 0,
        //
        // Summary:
        //     The type of a new comment, left out when written.
        Default = CommentNone,
        //
        // Summary:
        //     Type is Comment.
        [StringValue("comment")]
        Comment = 4,
        //
        // Summary:
        //     Type is Request Value Change.
        [StringValue("request_value_change")]
        RequestValueChange = 5
    }

    /// <summary>
    /// Maps CommentType values to and from their StringValue XML codes.
    /// </summary>
    public static class CommentTypeClass
    {
        /// <summary>
        /// Gets the StringValue from the enum value.
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public static string ToXmlString(this CommentType val)
        {
            // Looks up the enum field by name so its StringValue attribute can be read. A value
            // with no named field returns an empty string.
            FieldInfo? fi = val.GetType().GetField(val.ToString());
            if (fi == null) return (string.Empty);

            StringValueAttribute[] attributes = (StringValueAttribute[])fi.GetCustomAttributes(
                                                                typeof(StringValueAttribute), false);

            // A member without a StringValue attribute maps to an empty string.
            if (attributes.Length == 0)
                return ("");
            else
                return (attributes[0].StringValue);
        }

        /// <summary>
        /// Convert a xml StringValue into its enum value equivalent
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool TryParseString(string value, out CommentType commentType)
        {
            // Parsing is a case-insensitive linear scan over all enum values. The first match
            // wins.
            foreach (CommentType commentEntityType in Enum.GetValues(typeof(CommentType)))
            {
                if (commentEntityType.ToXmlString().Equals(value, StringComparison.OrdinalIgnoreCase))
                {
                    commentType = commentEntityType;
                    return true;
                }
            }
            // The out value is set even on failure.
            commentType = CommentType.Unknown;
            return false;
        }

        /// <summary>
        /// Convert a xml StringValue into its enum value equivalent. Defaults to CommentType.Unknown.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static CommentType ParseString(string value)
        {
            if (TryParseString(value, out CommentType result))
                return result;
            return CommentType.Unknown;
        }
    }
}
