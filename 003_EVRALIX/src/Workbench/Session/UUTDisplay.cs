/*
 * Flag helpers for UUTDisplay values: each Display method tests whether all bits of one member are
 * set, and ToXmlString and ParseXml convert a combination to and from a pipe-separated list of
 * member names.
 */
namespace EVRALIX.Workbench.Session
{
    using System;

    public static class UUTDisplayExtensions
    {
        public static bool DisplayNone(this UUTDisplay options)
        {
            return options == UUTDisplay.None;
        }

        public static bool DisplayModel(this UUTDisplay options)
        {
            // (options & flag) == flag is true only when every bit of the flag is present, so
            // DisplayAll needs every bit of All.
            return (options & UUTDisplay.Model) == UUTDisplay.Model;
        }

        public static bool DisplayVersion(this UUTDisplay options)
        {
            return (options & UUTDisplay.Version) == UUTDisplay.Version;
        }

        public static bool DisplayUnitID(this UUTDisplay options)
        {
            return (options & UUTDisplay.UnitID) == UUTDisplay.UnitID;
        }

        public static bool DisplayLocation(this UUTDisplay options)
        {
            return (options & UUTDisplay.Location) == UUTDisplay.Location;
        }

        public static bool DisplayComment(this UUTDisplay options)
        {
            return (options & UUTDisplay.Comment) == UUTDisplay.Comment;
        }

        public static bool DisplayAll(this UUTDisplay options)
        {
            return (options & UUTDisplay.All) == UUTDisplay.All;
        }

        public static string ToXmlString(this UUTDisplay options)
        {
            // Swaps the ", " separator in the enum's text for "|", the separator ParseXml splits
            // on.
            return options.ToString().Replace(", ", "|");
        }
    }

    public static class UUTDisplayClass
    {
        public static UUTDisplay ParseXml(string value)
        {
            // Each piece is matched case-sensitively against every member name, and matching
            // values are ORed in; unknown pieces are ignored and an empty string yields None, so
            // "Model|Comment" returns Model | Comment.
            string[] strings = value.Split('|');
            UUTDisplay options = UUTDisplay.None;

            foreach (string text in strings)
            {
                foreach (UUTDisplay result in Enum.GetValues(typeof(UUTDisplay)))
                {
                    if (result.ToString().Equals(text))
                    {
                        options |= result;
                    }
                }
            }

            return options;
        }
    }
}
