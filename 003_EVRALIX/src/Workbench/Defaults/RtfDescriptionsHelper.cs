/*
 * Builds RTF descriptions by appending to an RtfDocument's content list. The text, hyperlink and
 * tab helpers add to the last item when it is a formatted paragraph, and otherwise start a new
 * justified paragraph with a 10.25 first-line indent, so consecutive calls flow into one
 * paragraph. AddTextToDocument splits its input at line breaks and starts a new paragraph for each
 * one. AddTextWithTabs splits each line at literal \tab markers into text runs and tab characters.
 * The list helpers add fresh paragraphs rather than extending the last one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using EVRALIX.Rtf;

namespace EVRALIX.Workbench.Defaults
{
    public static class RtfDescriptionsHelper
    {
        public static RtfDocument CreateDocument()
        {
            RtfDocument doc = new RtfDocument(RtfCodePage.Windows1251);            
            doc.FontTable.Add(new RtfFont("Tahoma"));
            doc.FontTable.Add(new RtfFont("Wingdings"));

            return doc;
        }

        public static void AddFormattedText(this EVRALIX.Rtf.RtfDocument document, string text)
        {
            RtfParagraphFormatting pFormat = 
                    new RtfParagraphFormatting(theFirstLineIndentation: 10.25f, theAlignment: RtfTextAlign.Justified);

            RtfFormattedParagraph paragraph = null;
            // The trailing paragraph is reused so that several runs added in a row share one
            // paragraph; pFormat only matters when a new paragraph has to be created.
            if(document.Contents.Count > 0 && document.Contents[document.Contents.Count - 1] is RtfFormattedParagraph)
            {
                paragraph = document.Contents[document.Contents.Count - 1] as RtfFormattedParagraph;
            }
            else
            {
                paragraph = new RtfFormattedParagraph(pFormat);
                document.Contents.Add(paragraph);
            }

            RtfFormattedText rtfText = new RtfFormattedText(text);
            paragraph?.Contents.Add(rtfText);
        }

        public static void AddHyperlink(this EVRALIX.Rtf.RtfDocument document, RtfHyperlink text)
        {
            RtfParagraphFormatting pFormat =
                    new RtfParagraphFormatting(theFirstLineIndentation: 10.25f, theAlignment: RtfTextAlign.Justified);

            RtfFormattedParagraph paragraph = null;
            // Follows the same reuse rule as AddFormattedText, so a hyperlink continues the
            // current paragraph.
            if (document.Contents.Count > 0 && document.Contents[document.Contents.Count - 1] is RtfFormattedParagraph)
            {
                paragraph = document.Contents[document.Contents.Count - 1] as RtfFormattedParagraph;
            }
            else
            {
                paragraph = new RtfFormattedParagraph(pFormat);
                document.Contents.Add(paragraph);
            }
            paragraph?.Contents.Add(text);
        }

        public static void AddTab(this EVRALIX.Rtf.RtfDocument document)
        {
            RtfParagraphFormatting pFormat =
                    new RtfParagraphFormatting(theFirstLineIndentation: 10.25f, theAlignment: RtfTextAlign.Justified);

            RtfFormattedParagraph paragraph = null;
            // The tab goes into the trailing paragraph, between whatever runs come before and
            // after it.
            if (document.Contents.Count > 0 && document.Contents[document.Contents.Count - 1] is RtfFormattedParagraph)
            {
                paragraph = document.Contents[document.Contents.Count - 1] as RtfFormattedParagraph;
            }
            else
            {
                paragraph = new RtfFormattedParagraph(pFormat);
                document.Contents.Add(paragraph);
            }

            RtfTabCharacter tab = new RtfTabCharacter();
            paragraph?.Contents.Add(tab);
        }

        public static void AddTextToDocument(this EVRALIX.Rtf.RtfDocument document, string text)
        {
            // Null or empty text adds nothing, not even an empty paragraph.
            if (text == null || text.Length == 0)
            {
                return;
            }

            // The two-character sequence backslash-n is treated as a line break and CRLF collapses
            // to LF; a lone CR is left in place.
            string formattedText = text.Replace("\\n", "\n").Replace("\r\n", "\n");

            RtfFormattedParagraph paragraph;
            RtfParagraphFormatting pFormat =
                    new RtfParagraphFormatting(theFirstLineIndentation: 10.25f, theAlignment: RtfTextAlign.Justified);

            int currIndex = 0;
            int nextBreakIndex = formattedText.IndexOf('\n', currIndex);

            while (nextBreakIndex >= 0)
            {
                // Add text in the paragraph
                string result = formattedText.Substring(currIndex, nextBreakIndex - currIndex);

                // The first line goes into the document's existing trailing paragraph when there
                // is one, so it joins any earlier text there.
                AddTextWithTabs(document, result);

                // create the next paragraph
                paragraph = new RtfFormattedParagraph(pFormat);
                // Each break appends a new empty paragraph that receives the next line's runs. For
                // example, "a\nb" puts "a" in the current paragraph and "b" in a new one.
                document.Contents.Add(paragraph);

                // update current index and next break
                currIndex = nextBreakIndex + 1;
                // Text that ends in a break stops here and leaves the new paragraph empty;
                // nextBreakIndex stays non-negative, so the tail step below is skipped.
                if (currIndex >= formattedText.Length)
                {
                    break;
                }

                nextBreakIndex = formattedText.IndexOf('\n', currIndex);
            }

            // A negative index means the loop ran out of breaks before the end of the text, so the
            // remaining line still has to be added.
            if (nextBreakIndex < 0)
            {
                // the rest of the text
                AddTextWithTabs(document, formattedText.Substring(currIndex));
            }
        }

        private static void AddTextWithTabs(this EVRALIX.Rtf.RtfDocument document, string rtftext)
        {
            int currIndex = 0;
            // The marker is the literal four characters backslash, t, a, b, not a tab character,
            // which is why the index advances by 4 below.
            int nextBreakIndex = rtftext.IndexOf(@"\tab", currIndex);

            while (nextBreakIndex >= 0)
            {
                // Add text in the paragraph
                string result = rtftext.Substring(currIndex, nextBreakIndex - currIndex);

                AddFormattedText(document, result);

                // For example, x\taby adds the run "x", then a tab, then the run "y". Text that
                // begins with the marker first adds an empty run.
                AddTab(document);

                // update current index and next break
                currIndex = nextBreakIndex + 4;
                // A marker at the very end leaves nothing after it, so no trailing run is added.
                if (currIndex >= rtftext.Length)
                {
                    break;
                }

                nextBreakIndex = rtftext.IndexOf(@"\tab", currIndex);
            }

            if (currIndex < rtftext.Length)
            {
                // the rest of the text
                AddFormattedText(document, rtftext.Substring(currIndex));
            }
        }


        public static void AddCommaDelimitedList(this EVRALIX.Rtf.RtfDocument document, List<string> values)
        {
            // The first pass sizes the builder as the sum of the lengths plus 2 for each ", "
            // separator; for example, ["ab", "c"] gives 2 + 2 + 1 = 5, the length of "ab, c".
            int estimatedLength = 0;

            foreach (string val in values)
            {
                if (estimatedLength > 0)
                {
                    estimatedLength += 2;
                }

                estimatedLength += val.Length;
            }

            StringBuilder builder = new StringBuilder(estimatedLength);

            foreach (string val in values)
            {
                // The separator depends on the output length so far, so leading empty strings add
                // no comma; for example, ["", "a"] gives "a".
                if (builder.Length > 0)
                {
                    builder.Append(", ");
                }

                builder.Append(val);
            }

            //Add formatted paragraph containing formatted text with the applied changes:
            RtfFormattedParagraph fp = new RtfFormattedParagraph(new RtfParagraphFormatting(theFirstLineIndentation: 10.25f,
                theAlignment: RtfTextAlign.Justified));
            RtfFormattedText f = new RtfFormattedText(builder.ToString());
            fp.Contents.Add(f);

            // Unlike the single-run helpers, the list always goes into its own new paragraph, and
            // an empty list still adds a paragraph with an empty run.
            document.Contents.Add(fp);
        }

        public static void AddBulletedList(this EVRALIX.Rtf.RtfDocument document, List<string> list, int indent)
        {
            // Bullets are left-aligned rather than justified, and the same formatting object is
            // passed to every bullet paragraph.
            RtfParagraphFormatting pFormat = new RtfParagraphFormatting(theFirstLineIndentation: 10.25f,theAlignment: RtfTextAlign.Left);
            // indent is a count of leading spaces; a negative value makes the string constructor
            // throw.
            string ind = new string(' ', indent);
            foreach (var item in list)
            {
                // For indent 2 and item "Disk" this gives "  • Disk", with one paragraph per item;
                // an empty list adds nothing.
                string text = $"{ind}{"•"} {item}";

                RtfFormattedParagraph paragraph = new RtfFormattedParagraph(pFormat);
                paragraph.Contents.Add(new RtfFormattedText(text));
                document.Contents.Add(paragraph);
            }
        }
    }
}
