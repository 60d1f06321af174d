using System;
using EVRALIX.Xml;
using EVRALIX.Enums;
using EVRALIX.Serialization;
using System.Security.AccessControl;
using MsBox.Avalonia.Enums;

namespace EVRALIX.Project.Tests.Implement
{
    /// <summary>
    /// The numbers are saved values; they group families (CAN 1x, network 2x, serial 3x), so keep
    /// them fixed when adding members.
    /// </summary>
    public enum InterfaceType
    {
        [DisplayValue("None")]
        [StringValue("None")]
        None = 0,
        [DisplayValue("CAN 2.0 A")]
        [StringValue("CAN2A")]
        CAN2A = 10,
        [DisplayValue("CAN 2.0 B")]
        [StringValue("CAN2B")]
        CAN2B = 11,
        /// <summary>
        /// The XML token is CANFB even though the display says CAN FD; saved files depend on this
        /// exact text.
        /// </summary>
        [DisplayValue("CAN FD")]
        [StringValue("CANFB")]
        CANFB = 12,
        [DisplayValue("Ethernet")]
        [StringValue("ETH")]
        ETH = 20,
        [DisplayValue("TCP")]
        [StringValue("TCP")]
        TCP = 21,
        [DisplayValue("UDP")]
        [StringValue("UDP")]
        UDP = 22,
        /// <summary>
        /// Shown as Serial but stored as RS232.
        /// </summary>
        [DisplayValue("Serial")]
        [StringValue("RS232")]
        RS232 = 30,
        [DisplayValue("RS 422")]
        [StringValue("RS422")]
        RS422 = 31,
        [DisplayValue("RS 485")]
        [StringValue("RS485")]
        RS485 = 32,
        [DisplayValue("Custom")]
        [StringValue("CUSTOM")]
        CUSTOM = 98
    }

    public static class InterfaceTypeClass
    {
        public static String ToXmlString(this InterfaceType val)
        {
            var fieldInfo = val.GetType().GetField(val.ToString());

            if (fieldInfo == null) return String.Empty;
            var attributes = (StringValueAttribute[])fieldInfo.GetCustomAttributes(typeof(StringValueAttribute), false);

            if (attributes.Length == 0) return "";
            return attributes[0].StringValue;
        }

        public static String ToDisplayValue(this InterfaceType val)
        {
            var fieldInfo = val.GetType().GetField(val.ToString());

            if (fieldInfo == null) return String.Empty;
            var attributes = (DisplayValueAttribute[])fieldInfo.GetCustomAttributes(typeof(DisplayValueAttribute), false);

            if (attributes.Length == 0) return "";
            return attributes[0].DisplayValue;
        }

        /// <summary>
        /// Unknown or null text quietly gives None; use TryParseString to tell a miss from a real
        /// None.
        /// </summary>
        public static InterfaceType ParseString(String val)
        {
            foreach (var rstemp in Enum.GetValues(typeof(InterfaceType)))
            {
                if (((InterfaceType)rstemp).ToXmlString().Equals(val))
                {
                    return (InterfaceType)rstemp;
                }
            }
            return InterfaceType.None;
        }
        public static Boolean TryParseString(String val, out InterfaceType InterfaceType)
        {
            foreach (var rstemp in Enum.GetValues(typeof(InterfaceType)))
            {
                if (((InterfaceType)rstemp).ToXmlString().Equals(val))
                {
                    InterfaceType = (InterfaceType)rstemp;
                    return true;
                }
            }
            InterfaceType = InterfaceType.None;
            return false;
        }
    }
}
