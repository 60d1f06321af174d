/*
 * Maps BreakType values to and from the names used in XML. TryParse compares a lowercased copy of
 * its input with fixed lowercase names, so matching ignores case. ToXmlString emits the same names
 * in mixed case, so each named value round-trips: wdSectionBreakOddPage writes
 * "SectionBreakOddPage", which lowercases to "sectionbreakoddpage" and parses back to
 * wdSectionBreakOddPage.
 */
using System;
using EVRALIX.DataConverters.MSWordReports.Enums;

namespace EVRALIX.DataConverters.MSWordReports.DataFields
{
    /// <summary>
    /// Converts the different break types to and from their XML strings.
    /// </summary>
    public static class BreakTypeClass
    {
        /// <summary>
        /// svalue must not be null, because ToLower is called on it with no check. On a match it
        /// returns true with that value. Otherwise it returns false with a fixed fallback in value;
        /// ScriptItem.Import drops tokens that return false.
        /// </summary>
        public static bool TryParse(string svalue, out BreakType value)
        {
            string lowerValue = svalue.ToLower();

            if (lowerValue.Equals("sectionbreaknextpage"))
            {
                value = BreakType.wdSectionBreakNextPage;
                return true;
            }
            else if (lowerValue.Equals("sectionbreakcontinuous"))
            {
                value = BreakType.wdSectionBreakContinuous;
                return true;
            }
            else if (lowerValue.Equals("sectionbreakevenpage"))
            {
                value = BreakType.wdSectionBreakEvenPage;
                return true;
            }
            else if (lowerValue.Equals("sectionbreakoddpage"))
            {
                value = BreakType.wdSectionBreakOddPage;
                return true;
            }
            else if (lowerValue.Equals("linebreak"))
            {
                value = BreakType.wdLineBreak;
                return true;
            }
            else if (lowerValue.Equals("pagebreak"))
            {
                value = BreakType.wdPageBreak;
                return true;
            }
            else if (lowerValue.Equals("columnbreak"))
            {
                value = BreakType.wdColumnBreak;
                return true;
            }
            else if (lowerValue.Equals("linebreakclearleft"))
            {
                value = BreakType.wdLineBreakClearLeft;
                return true;
            }
            else if (lowerValue.Equals("linebreakclearright"))
            {
                value = BreakType.wdLineBreakClearRight;
                return true;
            }
            else if (lowerValue.Equals("textwrappingbreak"))
            {
                value = BreakType.wdTextWrappingBreak;
                return true;
            }

            // Reached only when no name matched; value still has to be assigned because it is an
            // out parameter.
            value = (BreakType)1;
            return false;
        }

        /// <summary>
        /// Returns the XML name for a break value. The mixed case is only cosmetic, since TryParse
        /// ignores case.
        /// </summary>
        public static string ToXmlString(this BreakType value)
        {
            string s;

            switch (value)
            {
                case BreakType.wdSectionBreakNextPage:
                    s = "SectionBreakNextPage";
                    break;
                case BreakType.wdSectionBreakContinuous:
                    s = "SectionBreakContinuous";
                    break;
                case BreakType.wdSectionBreakEvenPage:
                    s = "SectionBreakEvenPage";
                    break;
                case BreakType.wdSectionBreakOddPage:
                    s = "SectionBreakOddPage";
                    break;
                case BreakType.wdLineBreak:
                    s = "LineBreak";
                    break;
                case BreakType.wdColumnBreak:
                    s = "ColumnBreak";
                    break;
                case BreakType.wdLineBreakClearLeft:
                    s = "LineBreakClearLeft";
                    break;
                case BreakType.wdLineBreakClearRight:
                    s = "LineBreakClearRight";
                    break;
                case BreakType.wdTextWrappingBreak:
                    s = "TextWrappingBreak";
                    break;
                // wdPageBreak has no case of its own and lands here, as does any value not listed
                // above. Every input therefore yields a name that TryParse accepts.
                default:
                    s = "PageBreak";
                    break;
            }
            return s;
        }
    }
}
