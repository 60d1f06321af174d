using System;

namespace EVRALIX.Project.Media
{
    public class MimeTypeClass
    {
        /// <summary>
        /// Exact, case-sensitive match on the stored text; anything else gives Unspecified.
        /// </summary>
        public static MimeType ParseString(string val)
        {
            foreach (MimeType type in Enum.GetValues(typeof(MimeType)))
            {
                if (type.ToXmlString().Equals(val))
                    return type;
            }
            return MimeType.Unspecified;
        }
    }
}
