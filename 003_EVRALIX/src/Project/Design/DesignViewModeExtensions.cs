/*
 * Converts DesignViewMode values to and from the text in their DisplayValueAttribute, found by
 * reflection on the enum's fields.
 */
using System;
using EVRALIX.Enums;

namespace EVRALIX.Project.Design;

public static class DesignViewModeExtensions
{
    public static string ToDisplayString(this DesignViewMode val)
    {
        // GetField returns null for a value that is not a named member, which yields an empty
        // string.
        var attributes = val.GetType().GetField(val.ToString());
        if (attributes == null) return String.Empty;
        var att = (DisplayValueAttribute[])attributes.GetCustomAttributes(typeof(DisplayValueAttribute), false);
        return att.Length > 0 ? att[0].DisplayValue : "";
    }
}

public class DesignViewModeClass
{
    /// <summary>
    /// Returns the first member whose display text equals val exactly, case-sensitively; unmatched
    /// text yields DesignView.
    /// </summary>
    public static DesignViewMode ParseString(string val)
    {
        foreach (DesignViewMode s in Enum.GetValues(typeof(DesignViewMode)))
            if (s.ToDisplayString().Equals(val))
                return s;

        return DesignViewMode.DesignView;
    }
}
