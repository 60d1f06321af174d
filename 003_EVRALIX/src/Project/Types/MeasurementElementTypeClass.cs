using EVRALIX.Enums;
using System.Reflection;

namespace EVRALIX.Project.Types
{
    /// <summary>
    /// Class extensions for MeasurementElementType enum
    /// </summary>
    public static class MeasurementElementTypeClass
    {
        /// <summary>
        /// Converts the enum into a string for Xml rendering.
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public static string ToXmlString(this MeasurementElementType val)
        {
            // GetField finds nothing for values that are not named members, such as combined
            // flags, and those give an empty string.
            FieldInfo? fieldInfo = val.GetType().GetField(val.ToString());
            if (fieldInfo == null) return string.Empty;

            StringValueAttribute[]? stringValues = (StringValueAttribute[]?)fieldInfo.GetCustomAttributes(typeof(StringValueAttribute), false);

            // A member without a StringValueAttribute maps to an empty string, so
            // TryParseString("") can match it.
            if (stringValues == null || stringValues.Length == 0) return "";
            //  Return the first if there was more than one value.
            return stringValues[0].StringValue;
        }

        /// <summary>
        /// Tests whether the MeasurementElementType is IO 
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public static bool IsIOFlag(this MeasurementElementType val) => (val & MeasurementElementType.IOFlag) == MeasurementElementType.IOFlag;

        /// <summary>
        /// Tests whether the MeasurementElementType is a function by its number.
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public static bool IsFunction(this MeasurementElementType val) => (val & MeasurementElementType.Function) == MeasurementElementType.Function;

        /// <summary>
        /// Tests whether the MeasurementElementType is a port on a function by its number.
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public static bool IsPort(this MeasurementElementType val) => (val & MeasurementElementType.Port) == MeasurementElementType.Port;

        /// <summary>
        /// Test whether the MeasurementElementType is a net by its number.
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public static bool IsNet(this MeasurementElementType val) => (val & MeasurementElementType.Net) == MeasurementElementType.Net;

        /// <summary>
        /// Tests whether the MeasurementElementType is an item ID.
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public static bool IsItem(this MeasurementElementType val) => (val & MeasurementElementType.Item) == MeasurementElementType.Item;

        /// <summary>
        /// Tests whether the MeasurementElementType is an object.
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public static bool IsObject(this MeasurementElementType val) => (val & MeasurementElementType.Object) == MeasurementElementType.Object;

        /// <summary>
        /// Tests whether the MeasurementElementType is a class.
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public static bool IsOther(this MeasurementElementType val) => (val & MeasurementElementType.Other) == MeasurementElementType.Other;

        /// <summary>
        /// Tests whether the Xml/String version of MeasurementElementType exists and outputs the value.
        /// </summary>
        /// <param name="val"></param>
        /// <param name="measurementElementType"></param>
        /// <returns></returns>
        public static bool TryParseString(string val, out MeasurementElementType measurementElementType)
        {
            // The first member whose attribute string equals val wins, and the comparison is
            // ordinal and case-sensitive. Members that share a string cannot be told apart.
            foreach (MeasurementElementType element in Enum.GetValues(typeof(MeasurementElementType)))
            {
                if (element.ToXmlString().Equals(val))
                {
                    measurementElementType = element;
                    return true;
                }
            }
            // Unknown is returned together with false, so callers should check the return value
            // rather than compare against Unknown.
            measurementElementType = MeasurementElementType.Unknown;
            return false;
        }
    }
}
