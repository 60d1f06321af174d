/*
 * Gives each of eight enums three conversions: TryParse reads a member name regardless of case,
 * ToXmlString returns the text of the member's StringValueAttribute, and ToDisplayValue returns
 * the text of its DisplayValueAttribute. Both attribute readers use the same reflection steps.
 * They find the enum field whose name is the value's ToString, read the first attribute of the
 * wanted kind, and return an empty string when the field or the attribute is absent. TryParse
 * compares against fixed lower-case literals, not against the attribute text, and on no match sets
 * a fallback member chosen per enum and returns false. The classes hold no state, so their methods
 * can be called in any order.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using EVRALIX.Enums;

namespace EVRALIX.DataConverters.RALNERELDiagSheet;

// ProcedureTaskSource is declared once, in IsolationProcedures.cs.

public static class ProcedureTaskSourceClass
{
    /// <summary>
    /// Lower-cases the whole input and compares it with literals that equal the member names in
    /// lower case, so "DesignName", "designname" and "DESIGNNAME" all give DesignName and true.
    /// Spaces are not trimmed, so " designname" fails. A null svalue throws from ToLower before any
    /// comparison. The attribute strings are never consulted here, so a ToXmlString result parses
    /// back only if it equals the member name apart from case.
    /// </summary>
    public static bool TryParse(string svalue, out ProcedureTaskSource value)
    {
        var s = svalue.ToLower();
        if (s.Equals("designname"))
        {
            value = ProcedureTaskSource.DesignName;
            return true;
        }
        else if (s.Equals("designattribute"))
        {
            value = ProcedureTaskSource.DesignAttribute;
            return true;
        }
        else if (s.Equals("proceduretestattribute"))
        {
            value = ProcedureTaskSource.ProcedureTestAttribute;
            return true;
        }
        else if (s.Equals("explicitlydefined"))
        {
            value = ProcedureTaskSource.ExplicitlyDefined;
            return true;
        }
        else
        {
            // The out parameter must be assigned even on failure, so DesignName is set here;
            // callers have to test the return value, because DesignName also comes back from a
            // real match.
            value = ProcedureTaskSource.DesignName;
            return false;
        }
    }

    /// <summary>
    /// Looks up the enum field named by value.ToString() and returns the StringValue of its first
    /// StringValueAttribute. For a number cast to the enum with no matching member, ToString yields
    /// digits such as "7", GetField returns null and the result is empty.
    /// </summary>
    public static string ToXmlString(this ProcedureTaskSource value)
    {
        Type type = value.GetType();
        FieldInfo? field = type.GetField(value.ToString());
        if (field == null)
            return string.Empty;
        // The cast of attrs[0] holds because only StringValueAttribute instances are requested;
        // when a field carries several, only the first is used.
        object[] attrs = field.GetCustomAttributes(typeof(StringValueAttribute), false);
        // A member without the attribute also yields empty, so an empty result cannot be told
        // apart from an attribute whose text is empty.
        if (attrs.Length == 0)
            return "";
        return ((StringValueAttribute)attrs[0]).StringValue;
    }

    /// <summary>
    /// Uses the same lookup as ToXmlString but reads DisplayValueAttribute, so the XML text and the
    /// display text of one member come from separate attributes and may differ.
    /// </summary>
    public static string ToDisplayValue(this ProcedureTaskSource value)
    {
        Type type = value.GetType();
        FieldInfo? field = type.GetField(value.ToString());
        if (field == null)
            return string.Empty;
        object[] attrs = field.GetCustomAttributes(typeof(DisplayValueAttribute), false);
        if (attrs.Length == 0)
            return "";
        return ((DisplayValueAttribute)attrs[0]).DisplayValue;
    }
}


// ProcedureConditionSource is declared once, in IsolationProcedures.cs.

public static class ProcedureConditionSourceClass
{
    /// <summary>
    /// Accepts five names regardless of case; for example "ProcedureTestPreConditions" lower-cases
    /// to "proceduretestpreconditions" and matches the third branch. Each branch is an exact Equals
    /// test, so the order of the branches does not change the result.
    /// </summary>
    public static bool TryParse(string svalue, out ProcedureConditionSource value)
    {
        var s = svalue.ToLower();
        if (s.Equals("designattribute"))
        {
            value = ProcedureConditionSource.DesignAttribute;
            return true;
        }
        else if (s.Equals("combinedtestpreconditions"))
        {
            value = ProcedureConditionSource.CombinedTestPreConditions;
            return true;
        }
        else if (s.Equals("proceduretestpreconditions"))
        {
            value = ProcedureConditionSource.ProcedureTestPreConditions;
            return true;
        }
        else if (s.Equals("proceduretestattribute"))
        {
            value = ProcedureConditionSource.ProcedureTestAttribute;
            return true;
        }
        else if (s.Equals("explicitlydefined"))
        {
            value = ProcedureConditionSource.ExplicitlyDefined;
            return true;
        }
        else
        {
            // The fallback is CombinedTestPreConditions, which is not the first branch, so a
            // failed parse and a parse of "combinedtestpreconditions" leave the same value and
            // differ only in the return.
            value = ProcedureConditionSource.CombinedTestPreConditions;
            return false;
        }
    }

    /// <summary>
    /// Returns the StringValueAttribute text of the member, or empty for an undefined numeric value
    /// or a member without that attribute.
    /// </summary>
    public static string ToXmlString(this ProcedureConditionSource value)
    {
        Type type = value.GetType();
        FieldInfo? field = type.GetField(value.ToString());
        if (field == null)
            return string.Empty;
        object[] attrs = field.GetCustomAttributes(typeof(StringValueAttribute), false);
        if (attrs.Length == 0)
            return "";
        return ((StringValueAttribute)attrs[0]).StringValue;
    }

    /// <summary>
    /// Returns the DisplayValueAttribute text, with the same empty results as ToXmlString for an
    /// undefined value or a missing attribute.
    /// </summary>
    public static string ToDisplayValue(this ProcedureConditionSource value)
    {
        Type type = value.GetType();
        FieldInfo? field = type.GetField(value.ToString());
        if (field == null)
            return string.Empty;
        object[] attrs = field.GetCustomAttributes(typeof(DisplayValueAttribute), false);
        if (attrs.Length == 0)
            return "";
        return ((DisplayValueAttribute)attrs[0]).DisplayValue;
    }
}

// RequiredResourcesSource is declared once, in IsolationProcedures.cs.

public static class RequiredResourcesSourceClass
{
    /// <summary>
    /// Accepts three names regardless of case. Unrecognised text, including an empty string, leaves
    /// AllTestResources and returns false.
    /// </summary>
    public static bool TryParse(string svalue, out RequiredResourcesSource value)
    {
        var s = svalue.ToLower();
        if (s.Equals("designattribute"))
        {
            value = RequiredResourcesSource.DesignAttribute;
            return true;
        }
        else if (s.Equals("alltestresources"))
        {
            value = RequiredResourcesSource.AllTestResources;
            return true;
        }
        else if (s.Equals("explicitlydefined"))
        {
            value = RequiredResourcesSource.ExplicitlyDefined;
            return true;
        }
        else
        {
            value = RequiredResourcesSource.AllTestResources;
            return false;
        }
    }

    /// <summary>
    /// Reads the first StringValueAttribute on the member's field, so an undefined value cast to
    /// the enum gives an empty string.
    /// </summary>
    public static string ToXmlString(this RequiredResourcesSource value)
    {
        Type type = value.GetType();
        FieldInfo? field = type.GetField(value.ToString());
        if (field == null)
            return string.Empty;
        object[] attrs = field.GetCustomAttributes(typeof(StringValueAttribute), false);
        if (attrs.Length == 0)
            return "";
        return ((StringValueAttribute)attrs[0]).StringValue;
    }

    /// <summary>
    /// Reads the first DisplayValueAttribute on the member's field, so an undefined value cast to
    /// the enum gives an empty string.
    /// </summary>
    public static string ToDisplayValue(this RequiredResourcesSource value)
    {
        Type type = value.GetType();
        FieldInfo? field = type.GetField(value.ToString());
        if (field == null)
            return string.Empty;
        object[] attrs = field.GetCustomAttributes(typeof(DisplayValueAttribute), false);
        if (attrs.Length == 0)
            return "";
        return ((DisplayValueAttribute)attrs[0]).DisplayValue;
    }
}

// IsolationTestPromptSource is declared once, in IsolationProcedures.cs.

public static class IsolationTestPromptSourceClass
{
    /// <summary>
    /// Accepts three names regardless of case. "testprompt" and failure both leave TestPrompt, so
    /// only the return value tells them apart.
    /// </summary>
    public static bool TryParse(string svalue, out IsolationTestPromptSource value)
    {
        var s = svalue.ToLower();
        if (s.Equals("testprompt"))
        {
            value = IsolationTestPromptSource.TestPrompt;
            return true;
        }
        else if (s.Equals("testname"))
        {
            value = IsolationTestPromptSource.TestName;
            return true;
        }
        else if (s.Equals("testattribute"))
        {
            value = IsolationTestPromptSource.TestAttribute;
            return true;
        }
        else
        {
            value = IsolationTestPromptSource.TestPrompt;
            return false;
        }
    }

    /// <summary>
    /// Reflection lookup by member name; an empty result means the value is not a named member or
    /// the member has no StringValueAttribute.
    /// </summary>
    public static string ToXmlString(this IsolationTestPromptSource value)
    {
        Type type = value.GetType();
        FieldInfo? field = type.GetField(value.ToString());
        if (field == null)
            return string.Empty;
        object[] attrs = field.GetCustomAttributes(typeof(StringValueAttribute), false);
        if (attrs.Length == 0)
            return "";
        return ((StringValueAttribute)attrs[0]).StringValue;
    }

    /// <summary>
    /// Reflection lookup by member name; an empty result means the value is not a named member or
    /// the member has no DisplayValueAttribute.
    /// </summary>
    public static string ToDisplayValue(this IsolationTestPromptSource value)
    {
        Type type = value.GetType();
        FieldInfo? field = type.GetField(value.ToString());
        if (field == null)
            return string.Empty;
        object[] attrs = field.GetCustomAttributes(typeof(DisplayValueAttribute), false);
        if (attrs.Length == 0)
            return "";
        return ((DisplayValueAttribute)attrs[0]).DisplayValue;
    }
}

// OutcomePromptType is declared once, in IsolationProcedures.cs.

public static class OutcomePromptTypeClass
{
    /// <summary>
    /// Only two names are recognised; anything else, for example "OutcomeName", fails and leaves
    /// OutcomeNameField.
    /// </summary>
    public static bool TryParse(string svalue, out OutcomePromptType value)
    {
        var s = svalue.ToLower();
        if (s.Equals("outcomenamefield"))
        {
            value = OutcomePromptType.OutcomeNameField;
            return true;
        }
        else if (s.Equals("outcomedescfield"))
        {
            value = OutcomePromptType.OutcomeDescField;
            return true;
        }
        else
        {
            value = OutcomePromptType.OutcomeNameField;
            return false;
        }
    }

    /// <summary>
    /// Returns the first StringValueAttribute text of the member, or empty when there is none.
    /// </summary>
    public static string ToXmlString(this OutcomePromptType value)
    {
        Type type = value.GetType();
        FieldInfo? field = type.GetField(value.ToString());
        if (field == null)
            return string.Empty;
        object[] attrs = field.GetCustomAttributes(typeof(StringValueAttribute), false);
        if (attrs.Length == 0)
            return "";
        return ((StringValueAttribute)attrs[0]).StringValue;
    }

    /// <summary>
    /// Returns the first DisplayValueAttribute text of the member, or empty when there is none.
    /// </summary>
    public static string ToDisplayValue(this OutcomePromptType value)
    {
        Type type = value.GetType();
        FieldInfo? field = type.GetField(value.ToString());
        if (field == null)
            return string.Empty;
        object[] attrs = field.GetCustomAttributes(typeof(DisplayValueAttribute), false);
        if (attrs.Length == 0)
            return "";
        return ((DisplayValueAttribute)attrs[0]).DisplayValue;
    }
}

// TestStepFormat is declared once, in TestOperations.cs.

public static class TestStepFormatClass
{
    /// <summary>
    /// Accepts six names. "numberedsteplabelstepprompts" begins with "numberedsteplabels", but
    /// Equals needs the whole string to match, so testing the shorter name first cannot capture the
    /// longer one.
    /// </summary>
    public static bool TryParse(string svalue, out TestStepFormat value)
    {
        var s = svalue.ToLower();
        if (s.Equals("numberedsteplabels"))
        {
            value = TestStepFormat.NumberedStepLabels;
            return true;
        }
        else if (s.Equals("numberedstepprompts"))
        {
            value = TestStepFormat.NumberedStepPrompts;
            return true;
        }
        else if (s.Equals("steplabelstepprompts"))
        {
            value = TestStepFormat.StepLabelStepPrompts;
            return true;
        }
        else if (s.Equals("numberedsteplabelstepprompts"))
        {
            value = TestStepFormat.NumberedStepLabelStepPrompts;
            return true;
        }
        else if (s.Equals("testdescription"))
        {
            value = TestStepFormat.TestDescription;
            return true;
        }
        else if (s.Equals("numberedstepdescriptions"))
        {
            value = TestStepFormat.NumberedStepDescriptions;
            return true;
        }
        else
        {
            // On failure the value is NumberedStepPrompts, the second branch, not the first.
            value = TestStepFormat.NumberedStepPrompts;
            return false;
        }
    }

    /// <summary>
    /// Reads StringValueAttribute from the field whose name is value.ToString(); empty for
    /// undefined values or unattributed members.
    /// </summary>
    public static string ToXmlString(this TestStepFormat value)
    {
        Type type = value.GetType();
        FieldInfo? field = type.GetField(value.ToString());
        if (field == null)
            return string.Empty;
        object[] attrs = field.GetCustomAttributes(typeof(StringValueAttribute), false);
        if (attrs.Length == 0)
            return "";
        return ((StringValueAttribute)attrs[0]).StringValue;
    }

    /// <summary>
    /// Reads DisplayValueAttribute from the field whose name is value.ToString(); empty for
    /// undefined values or unattributed members.
    /// </summary>
    public static string ToDisplayValue(this TestStepFormat value)
    {
        Type type = value.GetType();
        FieldInfo? field = type.GetField(value.ToString());
        if (field == null)
            return string.Empty;
        object[] attrs = field.GetCustomAttributes(typeof(DisplayValueAttribute), false);
        if (attrs.Length == 0)
            return "";
        return ((DisplayValueAttribute)attrs[0]).DisplayValue;
    }
}

// TestLimitDescription is declared once, in TestOperations.cs.

public static class TestLimitDescriptionClass
{
    /// <summary>
    /// "none" is a valid input that returns true with None. Failure instead returns false with
    /// TestPrompt, so None never signals a parse failure.
    /// </summary>
    public static bool TryParse(string svalue, out TestLimitDescription value)
    {
        var s = svalue.ToLower();
        if (s.Equals("none"))
        {
            value = TestLimitDescription.None;
            return true;
        }
        else if (s.Equals("derivedfromlimits"))
        {
            value = TestLimitDescription.DerivedFromLimits;
            return true;
        }
        else if (s.Equals("testname"))
        {
            value = TestLimitDescription.TestName;
            return true;
        }
        else if (s.Equals("testprompt"))
        {
            value = TestLimitDescription.TestPrompt;
            return true;
        }
        else if (s.Equals("testattribute"))
        {
            value = TestLimitDescription.TestAttribute;
            return true;
        }
        else if (s.Equals("testdescription"))
        {
            value = TestLimitDescription.TestDescription;
            return true;
        }
        else
        {
            value = TestLimitDescription.TestPrompt;
            return false;
        }
    }

    /// <summary>
    /// Same reflection steps as the other ToXmlString methods; an undefined numeric value yields an
    /// empty string.
    /// </summary>
    public static string ToXmlString(this TestLimitDescription value)
    {
        Type type = value.GetType();
        FieldInfo? field = type.GetField(value.ToString());
        if (field == null)
            return string.Empty;
        object[] attrs = field.GetCustomAttributes(typeof(StringValueAttribute), false);
        if (attrs.Length == 0)
            return "";
        return ((StringValueAttribute)attrs[0]).StringValue;
    }

    /// <summary>
    /// Same reflection steps as the other ToDisplayValue methods; an undefined numeric value yields
    /// an empty string.
    /// </summary>
    public static string ToDisplayValue(this TestLimitDescription value)
    {
        Type type = value.GetType();
        FieldInfo? field = type.GetField(value.ToString());
        if (field == null)
            return string.Empty;
        object[] attrs = field.GetCustomAttributes(typeof(DisplayValueAttribute), false);
        if (attrs.Length == 0)
            return "";
        return ((DisplayValueAttribute)attrs[0]).DisplayValue;
    }
}

// TestOperationsNumbering is declared once, in TestOperations.cs.

public static class TestOperationsNumberingClass
{
    /// <summary>
    /// As with TestLimitDescription, "none" parses successfully to None, while unrecognised text
    /// gives FromTestOperation and false.
    /// </summary>
    public static bool TryParse(string svalue, out TestOperationsNumbering value)
    {
        var s = svalue.ToLower();
        if (s.Equals("none"))
        {
            value = TestOperationsNumbering.None;
            return true;
        }
        else if (s.Equals("fromtestoperation"))
        {
            value = TestOperationsNumbering.FromTestOperation;
            return true;
        }
        else if (s.Equals("fromstepoperation"))
        {
            value = TestOperationsNumbering.FromStepOperation;
            return true;
        }
        else
        {
            value = TestOperationsNumbering.FromTestOperation;
            return false;
        }
    }

    /// <summary>
    /// Returns the first StringValueAttribute text of the member, or empty when the field or the
    /// attribute is missing.
    /// </summary>
    public static string ToXmlString(this TestOperationsNumbering value)
    {
        Type type = value.GetType();
        FieldInfo? field = type.GetField(value.ToString());
        if (field == null)
            return string.Empty;
        object[] attrs = field.GetCustomAttributes(typeof(StringValueAttribute), false);
        if (attrs.Length == 0)
            return "";
        return ((StringValueAttribute)attrs[0]).StringValue;
    }

    /// <summary>
    /// Returns the first DisplayValueAttribute text of the member, or empty when the field or the
    /// attribute is missing.
    /// </summary>
    public static string ToDisplayValue(this TestOperationsNumbering value)
    {
        Type type = value.GetType();
        FieldInfo? field = type.GetField(value.ToString());
        if (field == null)
            return string.Empty;
        object[] attrs = field.GetCustomAttributes(typeof(DisplayValueAttribute), false);
        if (attrs.Length == 0)
            return "";
        return ((DisplayValueAttribute)attrs[0]).DisplayValue;
    }
}
