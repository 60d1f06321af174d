/*
 * Turns an XML string back into a ClassificationDefinedBy value by comparing it with each value's
 * ToXmlString form.
 */
namespace EVRALIX.Project.Design
{
    public class ClassificationDefinedByClass
    {
        public static bool TryParseString(string s, out ClassificationDefinedBy result)
        {
            foreach (ClassificationDefinedBy val in Enum.GetValues(typeof(ClassificationDefinedBy)))
            {
                if (val.ToXmlString().Equals(s))
                {
                    result = val;
                    return true;
                }
            }

            // If nothing matches, result falls back to ExplicitlyDefined and false is returned.
            result = ClassificationDefinedBy.ExplicitlyDefined;
            return false;
        }
    }
}
