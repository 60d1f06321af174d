/*
 * Provides a static helper class for each DASH enum. Each class has extension methods that turn a
 * value into its XML text, display text or description by reading StringValueAttribute,
 * DisplayValueAttribute or DescriptionAttribute from the enum member through reflection. Parsing
 * works in one of two ways. Most parsers scan Enum.GetValues and compare the input with
 * ToXmlString, so they accept only the exact XML text. The AlertType, FaultCodeType,
 * MaintenanceState, ModifyAction and PathErrorReason parsers instead upper-case the input and
 * compare it with fixed names, ignoring the attributes. Parse methods return a fixed fallback
 * member on a miss, while TryParse methods report the miss.
 */
using EVRALIX.Enums;

namespace EVRALIX.DataConverters.DASH
{
    public static class AlertTypeClass
    {
        /// <summary>
        /// Matching is case-insensitive against member names, not against XML text: "warning" and
        /// "Warning" both give WARNING. Any other text sets NotSpecified and returns false. A null
        /// input throws on ToUpper.
        /// </summary>
        public static bool TryParse(String svalue, out AlertType value)
        {
            if (svalue.ToUpper().Equals(nameof(AlertType.NOTE)))
            {
                value = AlertType.NOTE;
                return true;
            }
            if (svalue.ToUpper().Equals(nameof(AlertType.WARNING)))
            {
                value = AlertType.WARNING;
                return true;
            }
            if (svalue.ToUpper().Equals(nameof(AlertType.CAUTION)))
            {
                value = AlertType.CAUTION;
                return true;
            }
            value = AlertType.NotSpecified;
            return false;
        }

        /// <summary>
        /// Uses the same name matching as TryParse, but a miss returns NotSpecified with no signal.
        /// The text "NotSpecified" is itself never matched, because that name is not tested.
        /// </summary>
        public static AlertType Parse(String value)
        {
            if (value.ToUpper().Equals(nameof(AlertType.NOTE)))
                return AlertType.NOTE;
            if (value.ToUpper().Equals(nameof(AlertType.WARNING)))
                return AlertType.WARNING;
            if (value.ToUpper().Equals(nameof(AlertType.CAUTION)))
                return AlertType.CAUTION;
            return AlertType.NotSpecified;
        }

        public static string ToXmlString(this AlertType value)
        {
            // GetField looks up the member by the name ToString produces. When the value is not a
            // single named member, ToString gives digits, no field is found and the result is
            // empty. If several StringValueAttribute entries exist, only the first is used.
            System.Reflection.FieldInfo? fi = value.GetType().GetField(value.ToString());
            if (fi == null)
                return string.Empty;
            var attributes = (StringValueAttribute[])fi.GetCustomAttributes(typeof(StringValueAttribute), false);
            if (attributes.Length == 0)
                return "";
            return attributes[0].StringValue;
        }

        public static string ToDisplayString(this AlertType value)
        {
            // Uses the same lookup as ToXmlString but reads DisplayValueAttribute. A member
            // without one yields an empty string.
            System.Reflection.FieldInfo? fi = value.GetType().GetField(value.ToString());
            if (fi == null)
                return string.Empty;
            var attributes = (DisplayValueAttribute[])fi.GetCustomAttributes(typeof(DisplayValueAttribute), false);
            if (attributes.Length == 0)
                return "";
            return attributes[0].DisplayValue;
        }
    }

    public static class AmbiguityUpdateClass
    {
        /// <summary>
        /// Unlike the AlertType parser, this compares the input with ToXmlString of each member,
        /// ordinal and case-sensitive. Because value is passed by ref and written only on a match,
        /// the caller's prior value survives a miss and acts as the default.
        /// </summary>
        public static bool TryParse(String svalue, ref AmbiguityUpdate value)
        {
            foreach (AmbiguityUpdate vc in Enum.GetValues(typeof(AmbiguityUpdate)))
            {
                String valStr = ToXmlString(vc);
                if (svalue.Equals(valStr))
                {
                    value = vc;
                    return true;
                }
            }
            return false;
        }

        public static string ToXmlString(this AmbiguityUpdate value)
        {
            System.Reflection.FieldInfo? fi = value.GetType().GetField(value.ToString());
            if (fi == null)
                return "";
            var attributes = (StringValueAttribute[])fi.GetCustomAttributes(typeof(StringValueAttribute), false);
            if (attributes.Length == 0)
                return "";
            return attributes[0].StringValue;
        }

        /// <summary>
        /// Display text comes from DisplayValueAttribute. A missing field or a missing attribute
        /// both give an empty string.
        /// </summary>
        public static string ToDisplayString(this AmbiguityUpdate value)
        {
            System.Reflection.FieldInfo? fi = value.GetType().GetField(value.ToString());
            if (fi == null)
                return "";
            var attributes = (DisplayValueAttribute[])fi.GetCustomAttributes(typeof(DisplayValueAttribute), false);
            if (attributes.Length == 0)
                return "";
            return attributes[0].DisplayValue;
        }

        /// <summary>
        /// Uses the same reflection lookup for DescriptionAttribute, giving an empty string when
        /// the member carries none.
        /// </summary>
        public static string ToDescription(this AmbiguityUpdate value)
        {
            System.Reflection.FieldInfo? fi = value.GetType().GetField(value.ToString());
            if (fi == null)
                return "";
            var attributes = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);
            if (attributes.Length == 0)
                return "";
            return attributes[0].Description;
        }
    }

    public static class ConditionOperatorClass
    {
        /// <summary>
        /// Scans members in ascending value order and returns the first whose XML text equals the
        /// input exactly. If two members share a text, the lower-valued one wins. A miss returns
        /// NotSpecified.
        /// </summary>
        public static ConditionOperator Parse(String svalue)
        {
            foreach (ConditionOperator vc in Enum.GetValues(typeof(ConditionOperator)))
            {
                String valStr = ToXmlString(vc);
                if (svalue.Equals(valStr))
                {
                    return vc;
                }
            }
            return ConditionOperator.NotSpecified;
        }

        /// <summary>
        /// In this ref form, value is left as passed in when nothing matches, and the method
        /// returns false.
        /// </summary>
        public static bool TryParse(String svalue, ref ConditionOperator value)
        {
            foreach (ConditionOperator vc in Enum.GetValues(typeof(ConditionOperator)))
            {
                String valStr = ToXmlString(vc);
                if (svalue.Equals(valStr))
                {
                    value = vc;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The XML text here is the string both ConditionOperator parsers compare against, so
        /// changing an attribute changes what input they accept.
        /// </summary>
        public static string ToXmlString(this ConditionOperator value)
        {
            System.Reflection.FieldInfo? fi = value.GetType().GetField(value.ToString());
            if (fi == null)
                return string.Empty;
            var attributes = (StringValueAttribute[])fi.GetCustomAttributes(typeof(StringValueAttribute), false);
            if (attributes.Length == 0)
                return "";
            return attributes[0].StringValue;
        }
        /// <summary>
        /// Returns the DisplayValueAttribute text, or an empty string when the member has none.
        /// </summary>
        public static string ToDisplayValue(this ConditionOperator value)
        {
            System.Reflection.FieldInfo? fi = value.GetType().GetField(value.ToString());
            if (fi == null)
                return string.Empty;
            var attributes = (DisplayValueAttribute[])fi.GetCustomAttributes(typeof(DisplayValueAttribute), false);
            if (attributes.Length == 0)
                return "";
            return attributes[0].DisplayValue;
        }
    }

    public static class ConditionSourceClass
    {
        /// <summary>
        /// Accepts only an exact XML-text match; display text and member names are not accepted. A
        /// miss leaves value unchanged.
        /// </summary>
        public static bool TryParse(String svalue, ref ConditionSource value)
        {
            foreach (ConditionSource vc in Enum.GetValues(typeof(ConditionSource)))
            {
                String valStr = ToXmlString(vc);
                if (svalue.Equals(valStr))
                {
                    value = vc;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The result is the only form TryParse recognizes for a ConditionSource member.
        /// </summary>
        public static string ToXmlString(this ConditionSource value)
        {
            System.Reflection.FieldInfo? fi = value.GetType().GetField(value.ToString());
            if (fi == null)
                return string.Empty;
            var attributes = (StringValueAttribute[])fi.GetCustomAttributes(typeof(StringValueAttribute), false);
            if (attributes.Length == 0)
                return "";
            return attributes[0].StringValue;
        }
        public static string ToDisplayString(this ConditionSource value)
        {
            System.Reflection.FieldInfo? fi = value.GetType().GetField(value.ToString());
            if (fi == null)
                return string.Empty;
            var attributes = (DisplayValueAttribute[])fi.GetCustomAttributes(typeof(DisplayValueAttribute), false);
            if (attributes.Length == 0)
                return "";
            return attributes[0].DisplayValue;
        }

        /// <summary>
        /// Returns the member's DescriptionAttribute text, or an empty string when there is none.
        /// </summary>
        public static string ToDescription(this ConditionSource value)
        {
            System.Reflection.FieldInfo? fi = value.GetType().GetField(value.ToString());
            if (fi == null)
                return string.Empty;
            var attributes = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);
            if (attributes.Length == 0)
                return "";
            return attributes[0].Description;
        }
    }

    public static class DASHPathTypeClass
    {
        public static string ToXmlString(this DASHPathType val)
        {
            System.Reflection.FieldInfo? fi = val.GetType().GetField(val.ToString());
            if (fi == null)
                return string.Empty;
            var attributes = (StringValueAttribute[])fi.GetCustomAttributes(typeof(StringValueAttribute), false);
            if (attributes.Length == 0)
                return string.Empty;
            return attributes[0].StringValue;
        }

        public static string ToDisplayValue(this DASHPathType val)
        {
            System.Reflection.FieldInfo? fi = val.GetType().GetField(val.ToString());
            if (fi == null)
                return string.Empty;
            var attributes = (DisplayValueAttribute[])fi.GetCustomAttributes(typeof(DisplayValueAttribute), false);
            if (attributes.Length == 0)
                return "";
            return attributes[0].DisplayValue;
        }

        /// <summary>
        /// Unknown text falls back to next, so Parse cannot report a bad path string.
        /// TryParseString exposes the difference.
        /// </summary>
        public static DASHPathType Parse(string val)
        {
            foreach (DASHPathType pt in Enum.GetValues(typeof(DASHPathType)))
            {
                string pathStr = ToXmlString(pt);
                if (pathStr.Equals(val))
                {
                    return pt;
                }
            }
            return DASHPathType.next;
        }

        /// <summary>
        /// On a miss the out value is also next, giving the same value as Parse plus a false
        /// return.
        /// </summary>
        public static bool TryParseString(string val, out DASHPathType DASHPathType)
        {
            foreach (DASHPathType c in Enum.GetValues(typeof(DASHPathType)))
            {
                if (ToXmlString(c).Equals(val))
                {
                    DASHPathType = c;
                    return true;
                }
            }
            DASHPathType = DataConverters.DASH.DASHPathType.next;
            return false;
        }
    }

    public static class DASHShapeTypeClass
    {
        /// <summary>
        /// Iterates the values as object and casts each one to DASHShapeType before looking up its
        /// XML text. A miss returns NotSpecified.
        /// </summary>
        public static DASHShapeType Parse(String svalue)
        {
            foreach (var vc in Enum.GetValues(typeof(DASHShapeType)))
            {
                string valStr = ToXmlString((DASHShapeType)vc);
                if (svalue.Equals(valStr))
                {
                    return (DASHShapeType)vc;
                }
            }
            return DASHShapeType.NotSpecified;
        }

        /// <summary>
        /// In this ref form, a miss returns false and keeps the caller's value.
        /// </summary>
        public static bool TryParse(String svalue, ref DASHShapeType value)
        {
            foreach (DASHShapeType ds in Enum.GetValues(typeof(DASHShapeType)))
            {
                string valStr = ToXmlString(ds);
                if (svalue.Equals(valStr))
                {
                    value = ds;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The XML text read here is what both DASHShapeType parsers compare the input against.
        /// </summary>
        public static string ToXmlString(this DASHShapeType value)
        {
            System.Reflection.FieldInfo? fi = value.GetType().GetField(value.ToString());
            if (fi == null)
                return string.Empty;
            var attributes = (StringValueAttribute[])fi.GetCustomAttributes(typeof(StringValueAttribute), false);
            if (attributes.Length == 0)
                return "";
            return attributes[0].StringValue;
        }

        public static string ToDisplayString(this DASHShapeType value)
        {
            System.Reflection.FieldInfo? fi = value.GetType().GetField(value.ToString());
            if (fi == null)
                return string.Empty;
            var attributes = (DisplayValueAttribute[])fi.GetCustomAttributes(typeof(DisplayValueAttribute), false);
            if (attributes.Length == 0)
                return "";
            return attributes[0].DisplayValue;
        }
        /// <summary>
        /// Returns the member's DescriptionAttribute text, or an empty string when there is none.
        /// </summary>
        public static string ToDescription(this DASHShapeType value)
        {
            System.Reflection.FieldInfo? fi = value.GetType().GetField(value.ToString());
            if (fi == null)
                return string.Empty;
            var attributes = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);
            if (attributes.Length == 0)
                return "";
            return attributes[0].Description;
        }

    }

    public static class DecisionOperatorClass
    {
        /// <summary>
        /// A miss returns DEFAULT, so the result alone cannot tell unrecognized text from text that
        /// maps to DEFAULT.
        /// </summary>
        public static DecisionOperator Parse(String svalue)
        {
            foreach (DecisionOperator vc in Enum.GetValues(typeof(DecisionOperator)))
            {
                string valStr = ToXmlString(vc);
                if (svalue.Equals(valStr))
                {
                    return vc;
                }
            }
            return DecisionOperator.DEFAULT;
        }

        /// <summary>
        /// Uses the same exact XML-text match as Parse, but a miss returns false and leaves value
        /// untouched.
        /// </summary>
        public static bool TryParse(String svalue, ref DecisionOperator value)
        {
            foreach (DecisionOperator vc in Enum.GetValues(typeof(DecisionOperator)))
            {
                string valStr = ToXmlString(vc);
                if (svalue.Equals(valStr))
                {
                    value = vc;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The XML text here is the string both DecisionOperator parsers match against.
        /// </summary>
        public static string ToXmlString(this DecisionOperator value)
        {
            System.Reflection.FieldInfo? fi = value.GetType().GetField(value.ToString());
            if (fi == null)
                return string.Empty;
            var attributes = (StringValueAttribute[])fi.GetCustomAttributes(typeof(StringValueAttribute), false);
            if (attributes.Length == 0)
                return "";
            return attributes[0].StringValue;
        }
        public static string ToDisplayValue(this DecisionOperator value)
        {
            System.Reflection.FieldInfo? fi = value.GetType().GetField(value.ToString());
            if (fi == null)
                return string.Empty;
            var attributes = (DisplayValueAttribute[])fi.GetCustomAttributes(typeof(DisplayValueAttribute), false);
            if (attributes.Length == 0)
                return "";
            return attributes[0].DisplayValue;
        }

    }

    public static class FaultCodeTypeClass
    {
        /// <summary>
        /// Compares the upper-cased input with fixed upper-case literals; for example, "Manual" and
        /// "manual" both give Manual. Any other text also gives DetectionTestAttribute, the same
        /// member the first literal yields, so Parse alone cannot show that a value was bad.
        /// </summary>
        public static FaultCodeType Parse(String svalue)
        {
            if (svalue.ToUpper().Equals("DETECTIONTESTATTRIBUTE"))
                return FaultCodeType.DetectionTestAttribute;
            if (svalue.ToUpper().Equals("FAULTGROUPATTRIBUTE"))
                return FaultCodeType.FaultGroupAttribute;
            if (svalue.ToUpper().Equals("MANUAL"))
                return FaultCodeType.Manual;
            return FaultCodeType.DetectionTestAttribute;
        }

        /// <summary>
        /// Tests the same three literals. On a miss the out value is DetectionTestAttribute and the
        /// method returns false.
        /// </summary>
        public static bool TryParse(String svalue, out FaultCodeType value)
        {
            if (svalue.ToUpper().Equals("DETECTIONTESTATTRIBUTE"))
            {
                value = FaultCodeType.DetectionTestAttribute;
                return true;
            }
            if (svalue.ToUpper().Equals("FAULTGROUPATTRIBUTE"))
            {
                value = FaultCodeType.FaultGroupAttribute;
                return true;
            }
            if (svalue.ToUpper().Equals("MANUAL"))
            {
                value = FaultCodeType.Manual;
                return true;
            }
            value = FaultCodeType.DetectionTestAttribute;
            return false;
        }

        /// <summary>
        /// These parsers do not use this XML text; they match fixed literals instead.
        /// </summary>
        public static string ToXmlString(this FaultCodeType value)
        {
            System.Reflection.FieldInfo? fi = value.GetType().GetField(value.ToString());
            if (fi == null)
                return string.Empty;
            var attributes = (StringValueAttribute[])fi.GetCustomAttributes(typeof(StringValueAttribute), false);
            if (attributes.Length == 0)
                return "";
            return attributes[0].StringValue;
        }

        public static string ToDisplayValue(this FaultCodeType value)
        {
            System.Reflection.FieldInfo? fi = value.GetType().GetField(value.ToString());
            if (fi == null)
                return string.Empty;
            var attributes = (DisplayValueAttribute[])fi.GetCustomAttributes(typeof(DisplayValueAttribute), false);
            if (attributes.Length == 0)
                return "";
            return attributes[0].DisplayValue;
        }
        /// <summary>
        /// Returns the member's DescriptionAttribute text, or an empty string when there is none.
        /// </summary>
        public static string ToDescription(this FaultCodeType value)
        {
            System.Reflection.FieldInfo? fi = value.GetType().GetField(value.ToString());
            if (fi == null)
                return string.Empty;
            var attributes = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);
            if (attributes.Length == 0)
                return "";
            return attributes[0].Description;
        }
    }

    public static class ImagePositionClass
    {
        /// <summary>
        /// The XML text here is the only form both ImagePosition parsers accept.
        /// </summary>
        public static string ToXmlString(this ImagePosition val)
        {
            System.Reflection.FieldInfo? fi = val.GetType().GetField(val.ToString());
            if (fi == null)
                return string.Empty;
            var attributes = (StringValueAttribute[])fi.GetCustomAttributes(typeof(StringValueAttribute), false);
            if (attributes.Length == 0)
                return "";
            return attributes[0].StringValue;
        }

        public static string ToDisplayValue(this ImagePosition val)
        {
            System.Reflection.FieldInfo? fi = val.GetType().GetField(val.ToString());
            if (fi == null)
                return string.Empty;
            var attributes = (DisplayValueAttribute[])fi.GetCustomAttributes(typeof(DisplayValueAttribute), false);
            if (attributes.Length == 0)
                return "";
            return attributes[0].DisplayValue;
        }

        /// <summary>
        /// Requires an exact XML-text match; unknown text gives Right.
        /// </summary>
        public static ImagePosition Parse(string val)
        {
            foreach (ImagePosition c in Enum.GetValues(typeof(ImagePosition)))
            {
                if (ToXmlString(c).Equals(val))
                {
                    return c;
                }
            }
            return ImagePosition.Right;
        }

        /// <summary>
        /// The out value is Right on a miss, matching Parse.
        /// </summary>
        public static bool TryParseString(string val, out ImagePosition ImagePosition)
        {
            foreach (ImagePosition c in Enum.GetValues(typeof(ImagePosition)))
            {
                if (ToXmlString(c).Equals(val))
                {
                    ImagePosition = c;
                    return true;
                }
            }
            ImagePosition = DataConverters.DASH.ImagePosition.Right;
            return false;
        }
    }

    public static class MaintenanceStateClass
    {
        /// <summary>
        /// Only a case-insensitive "ON" gives ON. Every other string gives OFF; for example, "yes"
        /// maps to OFF.
        /// </summary>
        public static MaintenanceState Parse(String svalue)
        {
            if (svalue.ToUpper().Equals(nameof(MaintenanceState.ON)))
                return MaintenanceState.ON;
            return MaintenanceState.OFF;
        }

        /// <summary>
        /// Recognizes ON and OFF case-insensitively. Any other text returns false and keeps the
        /// caller's value, which is how this differs from Parse.
        /// </summary>
        public static bool TryParse(String svalue, ref MaintenanceState value)
        {
            if (svalue.ToUpper().Equals(nameof(MaintenanceState.ON)))
            {
                value = MaintenanceState.ON;
                return true;
            }
            if (svalue.ToUpper().Equals(nameof(MaintenanceState.OFF)))
            {
                value = MaintenanceState.OFF;
                return true;
            }
            return false;
        }

        /// <summary>
        /// This enum has only an XML form here, read from StringValueAttribute. Both lookup
        /// failures give string.Empty.
        /// </summary>
        public static string ToXmlString(this MaintenanceState value)
        {
            System.Reflection.FieldInfo? fi = value.GetType().GetField(value.ToString());
            if (fi == null)
                return string.Empty;
            var attributes = (StringValueAttribute[])fi.GetCustomAttributes(typeof(StringValueAttribute), false);
            if (attributes.Length == 0)
                return string.Empty;
            return attributes[0].StringValue;
        }
    }

    public static class ModifyActionClass
    {
        /// <summary>
        /// APPEND, REPLACE and CLEAR are matched against member names, but CLEAR_ALL is matched
        /// against the literal "CLEAR ALL" with a space. So "clear all" parses, while "CLEAR_ALL"
        /// returns NotSpecified. The CLEAR test runs first but cannot catch "CLEAR ALL", because
        /// the whole string must be equal.
        /// </summary>
        public static ModifyAction Parse(String svalue)
        {
            if (svalue.ToUpper().Equals(nameof(ModifyAction.APPEND)))
                return ModifyAction.APPEND;
            if (svalue.ToUpper().Equals(nameof(ModifyAction.REPLACE)))
                return ModifyAction.REPLACE;
            if (svalue.ToUpper().Equals(nameof(ModifyAction.CLEAR)))
                return ModifyAction.CLEAR;
            if (svalue.ToUpper().Equals("CLEAR ALL"))
                return ModifyAction.CLEAR_ALL;
            return ModifyAction.NotSpecified;
        }

        /// <summary>
        /// Runs the same checks in the same order. Unlike the other ref parsers here, a miss
        /// overwrites value with NotSpecified.
        /// </summary>
        public static bool TryParse(String svalue, ref ModifyAction value)
        {
            if (svalue.ToUpper().Equals(nameof(ModifyAction.APPEND)))
            {
                value = ModifyAction.APPEND;
                return true;
            }
            if (svalue.ToUpper().Equals(nameof(ModifyAction.REPLACE)))
            {
                value = ModifyAction.REPLACE;
                return true;
            }
            if (svalue.ToUpper().Equals(nameof(ModifyAction.CLEAR)))
            {
                value = ModifyAction.CLEAR;
                return true;
            }
            if (svalue.ToUpper().Equals("CLEAR ALL"))
            {
                value = ModifyAction.CLEAR_ALL;
                return true;
            }
            value = ModifyAction.NotSpecified;
            return false;
        }

        /// <summary>
        /// These parsers do not use this XML text; they match names and a literal instead.
        /// </summary>
        public static string ToXmlString(this ModifyAction value)
        {
            System.Reflection.FieldInfo? fi = value.GetType().GetField(value.ToString());
            if (fi == null)
                return string.Empty;
            var attributes = (StringValueAttribute[])fi.GetCustomAttributes(typeof(StringValueAttribute), false);
            if (attributes.Length == 0)
                return "";
            return attributes[0].StringValue;
        }
        public static string ToDisplayValue(this ModifyAction value)
        {
            System.Reflection.FieldInfo? fi = value.GetType().GetField(value.ToString());
            if (fi == null)
                return string.Empty;
            var attributes = (DisplayValueAttribute[])fi.GetCustomAttributes(typeof(DisplayValueAttribute), false);
            if (attributes.Length == 0)
                return "";
            return attributes[0].DisplayValue;
        }

        /// <summary>
        /// Returns the member's DescriptionAttribute text, or an empty string when there is none.
        /// </summary>
        public static string ToDescription(this ModifyAction value)
        {
            System.Reflection.FieldInfo? fi = value.GetType().GetField(value.ToString());
            if (fi == null)
                return string.Empty;
            var attributes = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);
            if (attributes.Length == 0)
                return "";
            return attributes[0].Description;
        }
    }

    public static class PathErrorReasonClass
    {
        /// <summary>
        /// Tests five member names case-insensitively. NONE is not among them, so the text "NONE"
        /// returns false while setting value to NONE, the same outcome as any unknown text.
        /// Although value is ref, every path writes it.
        /// </summary>
        public static bool TryParse(String svalue, ref PathErrorReason value)
        {
            if (svalue.ToUpper().Equals(nameof(PathErrorReason.INVALID)))
            {
                value = PathErrorReason.INVALID;
                return true;
            }
            if (svalue.ToUpper().Equals(nameof(PathErrorReason.INTERLOCKS)))
            {
                value = PathErrorReason.INTERLOCKS;
                return true;
            }
            if (svalue.ToUpper().Equals(nameof(PathErrorReason.USER_ABORT)))
            {
                value = PathErrorReason.USER_ABORT;
                return true;
            }
            if (svalue.ToUpper().Equals(nameof(PathErrorReason.LRU_ABORT)))
            {
                value = PathErrorReason.LRU_ABORT;
                return true;
            }
            if (svalue.ToUpper().Equals(nameof(PathErrorReason.ALL_ABORTS)))
            {
                value = PathErrorReason.ALL_ABORTS;
                return true;
            }
            value = PathErrorReason.NONE;
            return false;
        }

        /// <summary>
        /// Both a missing field and a missing attribute give string.Empty.
        /// </summary>
        public static string ToXmlString(this PathErrorReason value)
        {
            System.Reflection.FieldInfo? fi = value.GetType().GetField(value.ToString());
            if (fi == null)
                return string.Empty;
            var attributes = (StringValueAttribute[])fi.GetCustomAttributes(typeof(StringValueAttribute), false);
            if (attributes.Length == 0)
                return string.Empty;
            return attributes[0].StringValue;
        }

        /// <summary>
        /// Returns the member's DescriptionAttribute text, or string.Empty when the field or
        /// attribute is missing.
        /// </summary>
        public static string ToDescription(this PathErrorReason value)
        {
            System.Reflection.FieldInfo? fi = value.GetType().GetField(value.ToString());
            if (fi == null)
                return string.Empty;
            var attributes = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);
            if (attributes.Length == 0)
                return string.Empty;
            return attributes[0].Description;
        }
    }
}
