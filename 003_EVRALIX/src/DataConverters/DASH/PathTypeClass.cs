using EVRALIX.Enums;
using System;
using System.Reflection;

namespace EVRALIX.DataConverters.DASH
{
    /// <summary>
    /// Converts PathType values to and from their XML text, and tests single flags on a combined
    /// PathType value.
    /// </summary>
    public static class PathTypeClass
    {
        /// <summary>
        /// Matching is exact and case-sensitive against each member's StringValue text. On no
        /// match, value is left as the caller passed it and false is returned.
        /// </summary>
        public static bool TryParse(string svalue, ref PathType value)
        {
            foreach (PathType result in Enum.GetValues(typeof(PathType)))
            {
                // A member without a StringValue attribute yields "", so an empty input string
                // matches the first such member.
                var xmlString = result.ToXmlString();
                if (svalue.Equals(xmlString))
                {
                    value = result;
                    return true;
                }
            }
            
            return false;
        }

        /// <summary>
        /// Unlike TryParse, an unknown text falls back to PathType.None instead of reporting
        /// failure.
        /// </summary>
        public static PathType Parse(string svalue)
        {
            foreach (PathType result in Enum.GetValues(typeof(PathType)))
            {
                var xmlString = result.ToXmlString();
                if (svalue.Equals(xmlString))
                {
                    return result;
                }
            }
            return PathType.None;
        }

        /// <summary>
        /// Checks if the pathtype field is marked as on exit
        /// </summary>
        /// <param name="value">Check value</param>
        /// <returns>True of false</returns>
        public static bool HasOnExit(this PathType value)
        {
            // Masking and then comparing to the flag keeps the test true when other flags are set
            // too, as in OnExit | Next.
            return (value & PathType.OnExit) == PathType.OnExit;
        }

        /// <summary>
        /// Checks if the pathtype field is marked as on error
        /// </summary>
        /// <param name="value">Check value</param>
        /// <returns>True of false</returns>
        public static bool HasOnError(this PathType value)
        {
            return (value & PathType.OnError) == PathType.OnError;
        }

        /// <summary>
        /// Checks if the pathtype field is marked as Next
        /// </summary>
        /// <param name="value">Check value</param>
        /// <returns>True of false</returns>
        public static bool HasNext(this PathType value)
        {
            return (value & PathType.Next) == PathType.Next;
        }

        /// <summary>
        /// Checks if the pathtype field is marked as On Pass
        /// </summary>
        /// <param name="value">Check value</param>
        /// <returns>True of false</returns>
        public static bool HasPass(this PathType value)
        {
            return (value & PathType.Pass) == PathType.Pass;
        }

        /// <summary>
        /// Checks if the pathtype field is marked as On Fail result.
        /// </summary>
        /// <param name="value">Check value</param>
        /// <returns>True of false</returns>
        public static bool HasFail(this PathType value)
        {
            return (value & PathType.Fail) == PathType.Fail;
        }

        /// <summary>
        /// Same masked test as the other Has methods, for the Ordered flag.
        /// </summary>
        public static bool HasOrdered(this PathType value)
        {
            return (value & PathType.Ordered) == PathType.Ordered;
        }

        /// <summary>
        /// Returns the StringValue attribute text of the member. A combined flag value such as
        /// OnExit | Next has no field of that name, so the result is an empty string.
        /// </summary>
        public static string ToXmlString(this PathType value)
        {
            FieldInfo fi = value.GetType().GetField(value.ToString());

            if (fi == null) return string.Empty;

            StringValueAttribute[] attributes = (StringValueAttribute[])
                fi.GetCustomAttributes(typeof(StringValueAttribute), false);

            return attributes.Length == 0 ? "" : attributes[0].StringValue;
        }
    }
}
