/*
 * Maps ObjectType values to and from the text stored for them in Xml, reading each member's
 * StringValue attribute through reflection. ParseString tries every member in turn and calls
 * ToXmlString on each, so one lookup costs one reflection call per member. LayoutObjectType is
 * used by neither conversion.
 */
using EVRALIX.Enums;
using System.Reflection;

namespace EVRALIX.Project.Design;

/// <summary>
/// Exporting these to strings
/// </summary>
// Renamed from ObjectType: the design's ObjectType (Component, Assembly, I/O Flag, Annotation) is in
// ObjectType.cs and is the one every caller means; these members have no caller.
public enum LayoutObjectType
{
    Unknown = 0,

    ObstructhedPath,
    CTP,
    TP,
    ManualPath,
    SerialPath,

    Object_Mark,
    CTPPopup,
    CurvePopup,
    DevCTP,

    Object_Group,

    Track,
    Tank,
    Platform,
    Brancher,
    Object_Instance,
    FractionalWell,
    Start,
    
    VelocityPath,
    
    DevTP, DevHandRail, DevTBar,
    Circuit,
    Group,
    Container,
    Text,
    DevSlab,
    DevLuFi,
    Object_Handrail,
    ConveyorManualRun,
    Object_Hose,
    Object_Plug,

    PlantLayer,

    OPath,
    GPath,
    Way,
    Visible,
}

public static class ObjectTypeExtensions
{
    public static string ToXmlString(this ObjectType val)
    {
        FieldInfo fi = val.GetType().GetField(val.ToString());
        // A value with no named member gives an empty string here, because its ToString is a
        // number such as "42" and GetField finds no field by that name.
        if (fi == null)
        {
            return string.Empty;
        }

        StringValueAttribute[] attributes =
           (StringValueAttribute[])fi.GetCustomAttributes(
               typeof(StringValueAttribute), false);

        // A named member that lacks the attribute also gives an empty string.
        if (attributes.Length == 0)
        {
            return "";
        }
        else
        {

            return attributes[0].StringValue;
        }
    }
}


public class ObjectTypeClass
{
    public static ObjectType ParseString(string val)
    {
        // The first member in Enum.GetValues order whose text matches wins, so two members sharing
        // a text parse to the one listed first.
        foreach (ObjectType ss in Enum.GetValues(typeof(ObjectType)))
        {
            if (ss.ToXmlString().Equals(val))
            {
                return ss;
            }
        }

        // Text that no member carries falls back to Unknown.
        return ObjectType.Unknown;
    }
}
