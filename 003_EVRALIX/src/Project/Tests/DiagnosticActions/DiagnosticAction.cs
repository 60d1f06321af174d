/*
 * Defines the kinds of diagnostic action and converts them to and from the strings stored in
 * project XML. Each enum member carries a StringValue attribute. ToXmlString reads that attribute
 * by reflection, and ParseString searches every member for a match. A new member with its own
 * StringValue can therefore be read and written without other changes. DiagnosticAction is the
 * abstract base, and each subclass reports its kind through type.
 */
using System;
using EVRALIX.Enums;
using EVRALIX.Project.Tests;
using EVRALIX.Serialization;
using EVRALIX.Xml;

namespace EVRALIX.Project.Tests.DiagnosticActions
{
    public enum DiagnosticActionType
    {
        [StringValue("DO_NOTHING"), DisplayValue("Do Nothing")]
        DoNothing,
        [StringValue("EVALUATE_SET"), DisplayValue("Evaluate Set")]
        EvaluateSet,
        [StringValue("REDUCE_SUSPECTS"), DisplayValue("Reduce Suspects by Coverage")]
        ReduceSuspectSet,
        [StringValue("REPLACE_SUSPECTS"), DisplayValue("Replace Suspects by Coverage")]
        ReplaceSuspectSet,
        [StringValue("ADJUST_PROBABILITIES"), DisplayValue("Adjust Probabilities")]
        AdjustProbabilities
    }

    public static class DiagnosticActionTypeExtensions
    {
        /// <summary>
        /// Looks up the member's field by its name and returns its StringValue. An undefined value
        /// such as (DiagnosticActionType)9 formats as "9", finds no field and yields an empty
        /// string.
        /// </summary>
        public static string ToXmlString(this DiagnosticActionType val)
        {
            System.Reflection.FieldInfo fieldInfo = val.GetType().GetField(val.ToString());
            if (fieldInfo == null) return string.Empty;
            StringValueAttribute[] attribs = (StringValueAttribute[])fieldInfo.GetCustomAttributes(typeof(StringValueAttribute), false);
            return attribs.Length > 0 ? attribs[0].StringValue : string.Empty;
        }
    }

    public class DiagnosticActionTypeClass
    {
        /// <summary>
        /// Unknown, empty or null input matches no member and falls back to DoNothing instead of
        /// failing.
        /// </summary>
        public static DiagnosticActionType ParseString(string val)
        {
            foreach (DiagnosticActionType i in Enum.GetValues(typeof(DiagnosticActionType)))
            {
                if (i.ToXmlString().Equals(val))
                {
                    return i;
                }
            }
            return DiagnosticActionType.DoNothing;
        }
    }

    public abstract class DiagnosticAction 
    {
        public abstract DiagnosticActionType type { get; }
    }
}
