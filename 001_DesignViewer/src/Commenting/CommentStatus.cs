using EVRALIX.Enums;
using System.Reflection;

namespace DesignViewer.Commenting
{
    //
    // Summary:
    //     Status of the comment object.
    public enum CommentStatus
    {
        //
        // Summary:
        //     Status is None.
        [StringValue("none")]
        None = 1,
        //
        // Summary:
        //     Status is Open.
        [StringValue("open")]
        Open = 2,
        /// <summary>
        /// Status is Accepted.
        /// </summary>
        [StringValue("accepted")]
        Accepted = 3,
        //
        // Summary:
        //     Status is Closed.
        [StringValue("closed")]
        Closed = 4,
        //
        // Summary:
        //     Status is Unknown. not supported
        Unknown = 1,
        // No status set: the status of a new comment, left out when written.
        Default = 0,
        [StringValue("unread")]
        Unread = 5
    }

    /// <summary>
    /// Maps CommentStatus values to and from their StringValue XML codes.
    /// </summary>
    public static class CommentStatusClass
    {
        /// <summary>
        /// Gets the StringValue from the enum value.
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public static string ToXmlString(this CommentStatus val)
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
        public static bool TryParseString(string value, out CommentStatus commentStatus)
        {
            // Parsing is a case-insensitive linear scan over all enum values. It returns the first
            // member whose XML code matches.
            foreach (CommentStatus entityType in Enum.GetValues(typeof(CommentStatus)))
            {
                if (entityType.ToXmlString().Equals(value, StringComparison.OrdinalIgnoreCase))
                {
                    commentStatus = entityType;
                    return true;
                }
            }
            // On failure the out value is still set, so callers may use it without checking the
            // result.
            commentStatus = CommentStatus.Unknown;
            return false;
        }

        /// <summary>
        /// Convert a xml StringValue into its enum value equivalent. Defaults to CommentStatus.Unknown.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static CommentStatus ParseString(string value)
        {
            if (TryParseString(value, out CommentStatus result))
                return result;
            return CommentStatus.Unknown;
        }
    }
}
