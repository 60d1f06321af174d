namespace EVRALIX.Project.Design;
/// <summary>
/// Values start at 1000 and 1021 is unused.
/// </summary>
// Renamed from ItemReferenceType: callers (ItemReference, RelatedHierarchy, ItemReferenceTypeClass) mean the
// ItemReferenceType in IReferenceObject.cs (Unknown, Item, ItemObject, ItemAspect); these members have no caller.
public enum ItemPropertyReferenceType
{
    Unknown = 1000,
    Nothing = 1001,GeoID = 1002,
    IPosition = 1003,
    IName = 1004,
    IYardName = 1005,
    IDefaultYardName = 1006,
    IDefaultPntName = 1007,
    ILegend = 1008,
    IPart = 1009,
    ISubPart = 1010,
    IMatarial = 1011,
    IInfo = 1012,
    IUser1 = 1013,
    IUser2 = 1014,
    IUser3 = 1015,
    IUser4 = 1016,
    IUser5 = 1017,
    IParentTopName = 1018,
    IParentBotName = 1019,
    IStatusID = 1020,
    IUserDefinedName = 1022
}


public static class ItemReferenceTypeClass
{
    /// <summary>
    /// Matches the member name exactly and case-sensitively; any other text, including null, gives
    /// Unknown.
    /// </summary>
    public static ItemReferenceType ParseString(string val)
    {
        foreach (ItemReferenceType ss in Enum.GetValues(typeof(ItemReferenceType)))
        {
            if (ss.ToString().Equals(val))
            {
                return ss;
            }
        }

        return ItemReferenceType.Unknown;
    }
}
