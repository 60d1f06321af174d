/*
 * Parses a '|'-joined flag list such as "Item|Tests" into a ClassificationItemType, which is the
 * reverse of the ToXmlString extension.
 */
namespace EVRALIX.Project.Design
{
    public static class ClassificationItemTypeClass
    {
        public static bool TryParseXmlString(string s, out ClassificationItemType result)
        {
            // Empty segments are dropped, so "Item||Tests" parses like "Item|Tests". Unknown
            // segments are skipped.
            string[] strs = s.Split(new char[] {'|'}, StringSplitOptions.RemoveEmptyEntries);
            result = ClassificationItemType.None;
            bool hasFoundValidEnum = false;
            foreach (string str in strs)
            {
                if (str == "None")
                {
                    // A None segment returns true at once with the flags gathered so far, so
                    // "Item|None" yields Item and "None|Tests" yields None.
                    return true;
                } 
                if (str == "Item")
                {
                    result = result | ClassificationItemType.Item;
                    hasFoundValidEnum = true;
                }
                else if (str == "Function")
                {
                    result = result | ClassificationItemType.Function;
                    hasFoundValidEnum = true;
                }
                else if (str == "FailureMode")
                {
                    result = result | ClassificationItemType.FailureMode;
                    hasFoundValidEnum = true;
                }
                else if (str == "Tests")
                {
                    result = result | ClassificationItemType.Tests;
                    hasFoundValidEnum = true;
                }
            }
            // Returns false when no known name appeared, as with "" or "Foo", and result stays
            // None.
            return hasFoundValidEnum;
        }
    }
}
