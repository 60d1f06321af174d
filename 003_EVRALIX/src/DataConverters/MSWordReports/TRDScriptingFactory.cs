/*
 * Builds report documents from a TRD definition and a project. CreateTRD starts an empty document
 * and lets each script item of the definition work on it in order. AddTemplateToMainDocument fills
 * the document's bookmarks from the definition's fields. When asked, it also appends a section
 * whose headers and footers are copied, through CopyHeaderOrFooter, from the document's first
 * section.
 */
using System;
using System.IO;
using System.Linq;
using EVRALIX.DataConverters.MSWordReports.DataFields;
using EVRALIX.DataConverters.MSWordReports.Enums;
using EVRALIX.Project;
using EVRALIX.Xml;

namespace EVRALIX.DataConverters.MSWordReports
{
    public static class TRDScriptingFactory
    {
        public static void CreateTRD(TRDDefinition definition, ProjectData design )
        {
            //this eventually is the document we will save
            EVRALIX.DataConverters.MSWordReports.DataFields.TRDDocument document = new EVRALIX.DataConverters.MSWordReports.DataFields.TRDDocument() { Text = "1" };

            // Text is cleared before any script item runs, so the items start from empty document
            // text.
            document.Text = "";
            //now fill in the given scripting items with the given template       
            foreach (ScriptItem item in definition.Script)
            {
                // Each item gets the same document, definition and design, so later items see what
                // earlier ones changed.
                item.ProcessItemTemplate(document, definition, design);
            }
        }

        public static void AddTemplateToMainDocument(TRDDocument document, string templateFilename, TRDDefinition definition, EVRALIX.Project.ProjectData design, bool copyHeaders, bool copyFooters)
        {
            // Null arguments or a template path that does not exist end the call silently, with no
            // bookmark filled and no section added.
            if (document == null || definition == null || design == null)
                return;

            if (!File.Exists(templateFilename))
                return;


            string sbookMarkName;
            DataFieldRange bookmarkRange = null;

            foreach (Bookmark bookMark in document.Bookmarks)
            {
                sbookMarkName = bookMark.Name;
                foreach (DataField field in definition.Fields)
                {
                    // The first field in definition order whose name is a prefix of the bookmark
                    // name wins: with fields "Title" then "TitleSub", bookmark "TitleSub1" is
                    // filled by "Title". StartsWith here is culture-sensitive.
                    if (sbookMarkName.StartsWith(field.Name))
                    {
                        bookmarkRange = bookMark.Range;
                        // A bookmark with no range also stops the search, so no later field is
                        // tried for it.
                        if (bookmarkRange == null)
                            break;

                        //all fields return a value concrete for those
                        //attributes...for UserSuppliedField, use the text that users supplied by the interactive way
                        field.FillValue(bookmarkRange);

                        break;
                    }
                }
            }

            // This OR does not short-circuit, and either flag alone is enough to add the section.
            if (copyHeaders | copyFooters)
            {
                Section currentSection = new Section();
                // The new section is appended to the document, and it is the section that receives
                // the copies.
                document.Sections.Add(currentSection);

                //for template just get the fist section
                Section templateSection = document.Sections.FirstOrDefault() ?? new Section();

                //PageSetup
                PageSetup currentPageSetup = document.PageSetup;
                // This must run before the copies below: the document's odd/even flag, taken here
                // from the template section, decides whether even-page entries are copied.
                currentPageSetup.OddAndEvenPagesHeaderFooter = currentPageSetup.OddAndEvenPagesHeaderFooter = templateSection.PageSetup.OddAndEvenPagesHeaderFooter;

                if (copyHeaders)
                {
                    // The first-page entry is copied only when the template section uses a
                    // different first page.
                    if (templateSection.PageSetup.DifferentFirstPageHeaderFooter)
                        CopyHeaderOrFooter(currentSection.Headers, templateSection.Headers, HeaderFooterIndex.HeaderFooterFirstPage);

                    //primary header (even header for Word)
                    CopyHeaderOrFooter(currentSection.Headers, templateSection.Headers, HeaderFooterIndex.HeaderFooterPrimary);

                    // Even-page headers are copied only when the document uses odd/even
                    // headers.
                    if (document.PageSetup.OddAndEvenPagesHeaderFooter)
                        CopyHeaderOrFooter(currentSection.Headers, templateSection.Headers, HeaderFooterIndex.HeaderFooterEvenPages);
                }

                if (copyFooters)
                {
                    if (templateSection.PageSetup.DifferentFirstPageHeaderFooter)
                        CopyHeaderOrFooter(currentSection.Footers, templateSection.Footers, HeaderFooterIndex.HeaderFooterFirstPage);

                    //primary footer for Word
                    CopyHeaderOrFooter(currentSection.Footers, templateSection.Footers, HeaderFooterIndex.HeaderFooterPrimary);

                    // Same rule as for headers: even-page footers are copied only when odd/even is
                    // on.
                    if (document.PageSetup.OddAndEvenPagesHeaderFooter)
                        CopyHeaderOrFooter(currentSection.Footers, templateSection.Footers, HeaderFooterIndex.HeaderFooterEvenPages);
                }
            }
        }

        private static void CopyHeaderOrFooter(HeadersFooters newHeaderFooters, HeadersFooters templateHeaderFooter, HeaderFooterIndex page)
        {
            // Returns without change when the destination has no entry for this page kind.
            HeaderFooter header = newHeaderFooters.FirstOrDefault(hf => hf.Index == page);
            if (header == null)
                return;

            // Unlinking happens before the template is checked, so the destination entry is
            // unlinked even when the template has nothing to copy.
            header.LinkToPrevious = false;
            DataFieldRange currentHeaderRange = header.Range;

            HeaderFooter templateHeader = templateHeaderFooter.FirstOrDefault(hf => hf.Index == page);
            if (templateHeader == null)
                return;

            DataFieldRange sourceHeaderRange = templateHeader.Range;
            // CopyFrom appends, so the template's text and breaks follow whatever the destination
            // range already holds.
            currentHeaderRange.CopyFrom(sourceHeaderRange);
        }
        
    }
}
