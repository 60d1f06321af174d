using System;
using EVRALIX.Project;
using EVRALIX.Project.Text;

namespace EVRALIX.TXTextControl
{
    /// <summary>
    /// Extension helpers for TextControl that choose the view mode from the document's content.
    /// </summary>
    public static class TXTextControlEx
    {
        /// <summary>
        /// Update the view mode of the TextControl depending on the content
        /// </summary>
        /// <param name="textControl">TextControl to update the view mode for</param>
        public static void CheckViewMode(this TextControl textControl)
        {
            // Without a tables collection no decision can be made, so the view mode is left as it
            // is.
            if (textControl == null || textControl.Tables == null)
                return;

            try
            {
                // More than one page always forces page view, whatever the content.
                if (textControl.Pages > 1)
                {
                    textControl.ViewMode = ViewMode.PageView;
                    return;
                }
                // Normal becomes page view first, so the width checks below also apply to it.
                if (textControl.ViewMode == ViewMode.Normal)
                    textControl.ViewMode = ViewMode.PageView;

                if (textControl.ViewMode == ViewMode.PageView || textControl.ViewMode == ViewMode.FloatingText)
                {
                    if (textControl.Pages > 1)
                        textControl.ViewMode = ViewMode.PageView;
                    else
                    {
                        // fitsFloatingText starts true when there are no tables. It also becomes
                        // true when tables exist but none is too wide.
                        bool fitsFloatingText = textControl.Tables.Count == 0;
                        if (!fitsFloatingText) {
                            bool tooWide = false;
                            int numTables = textControl.Tables.Count;
                            for (int tableId = 0; tableId < numTables; ++tableId)
                            {
                                Table table = textControl.Tables.GetItem(tableId);
                                if (table != null)
                                {
                                    // Width is measured on the outermost table, because a nested
                                    // table sits inside it.
                                    if (table.OuterMostTable != null)
                                        table = table.OuterMostTable;
                                    TableColumn tableColumn = table.Columns.GetItem(table.Columns.Count);
                                    // The right edge (position plus width) is compared with the
                                    // control width times 15, and one table over that is enough.
                                    if (tableColumn != null && (tableColumn.Position + tableColumn.Width) > textControl.Width * 15)
                                    {
                                        // table too wide
                                        tooWide = true;
                                        break;
                                    }
                                }
                            }
                            if (!tooWide)
                                fitsFloatingText = true;
                        }
                        // Images are checked only when the tables allow formatted view. One image
                        // that is too wide sets fitsFloatingText back to false.
                        if (fitsFloatingText && textControl.Images.Count > 0)
                        {
                            bool tooWide = false;
                            int numImages = textControl.Images.Count;
                            foreach (Image image in textControl.Images)
                            {
                                if (image.Location.X + image.Size.Width > textControl.Width * 15)
                                {
                                    // image too wide
                                    tooWide = true;
                                    break;
                                }
                            }
                            if (tooWide)
                                fitsFloatingText = false;
                        }

                        // This only switches between page view and formatted, so any other mode is
                        // kept.
                        if (fitsFloatingText && textControl.ViewMode == ViewMode.PageView)
                            textControl.ViewMode = ViewMode.FloatingText;
                        else if (!fitsFloatingText && textControl.ViewMode == ViewMode.FloatingText)
                            textControl.ViewMode = ViewMode.PageView;
                    }
                }
            }
            catch
            {
                // Ignore all errors - we just won't change the view mode
            }
        }

        public static void FillFileText(this TextControl textControl, string filename, StreamType streamType)
        {
        }
    }
}
