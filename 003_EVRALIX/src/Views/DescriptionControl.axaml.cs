/*
 * Shows a description either as text in a text viewer or as a PDF in a view box created at
 * runtime, switching the text viewer, command bar and PDF panel visible or hidden to match.
 * SetSource first clears the viewer unless the file it resolves is the one already loaded. It then
 * picks PDF mode from the stream type or a ".pdf" name, and otherwise calls FillText to load
 * default, file or specified text. _filename holds the last loaded file path, so unchanged files
 * are not reloaded. The page, zoom and find controls drive the view box; the CurrentPage setter
 * keeps buttons, view box and page box in step, and PageCount follows the view box's
 * PageCountChanged event.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Input;
using EVRALIX.Project.Text;
using EVRALIX.Workbench;
using EVRALIX.Project.References;
using System;

namespace EVRALIX.Views
{
    public partial class DescriptionControl : UserControl
    {
        #region Variables

        /// <summary>
        /// When true, the page text box handlers return without navigating.
        /// </summary>
        bool settingValue;
        /// <summary>
        /// Raised while SetZoomValue writes the zoom text, so ApplyZoomFromTextBox does not reapply
        /// the value it is only displaying.
        /// </summary>
        bool settingZoom;

        bool isEditor = false;
        /// <summary>
        /// Base directory for relative file names; SetSource sets it to an empty string when there
        /// is no diagnostic.
        /// </summary>
        string rootPath = null;

        /// <summary>
        /// Pages are counted from 1; the page buttons and the page box compare against this total.
        /// </summary>
        int pageCount = 0;
        int currentPage = 0;

        DescriptionSource source = null;

        /// <summary>
        /// Full path of the file last loaded into the text viewer, or empty when the viewer shows
        /// anything else; FillText skips reloading when the path matches.
        /// </summary>
        private string _filename;
        private WorkbenchDiagnostic _diagnostic;

        private readonly PDFViewBox2 pdfViewBox;

        #endregion Variables

        #region Properties

        public bool IsEditor
        {
            get { return isEditor; }
            set { isEditor = value; }
        }

        public string RootPath
        {
            get { return rootPath; }
            set { rootPath = value; }
        }

        public int PageCount
        {
            get { return pageCount; }
            set
            {
                pageCount = value;
                // The label shows the total after a slash, e.g. 12 pages gives "/ 12".
                TSLabel_PageCount.Text = "/ " + value.ToString();
            }
        }

        public int CurrentPage
        {
            get { return currentPage; }
            set
            {
                currentPage = value;
                // Button states use pageCount as it is now and are not re-evaluated when PageCount
                // later changes; e.g. page 1 of 5 disables Up and enables Down, and page 1 of 0
                // disables both.
                TSButton_PageUp.IsEnabled = currentPage > 1;
                TSButton_PageDown.IsEnabled = currentPage < pageCount;
                if(pdfViewBox != null)
                {
                    pdfViewBox.CurrentPage = value;
                }
                // Echoes the accepted page into the page box, which also normalizes typed input
                // such as "04" to "4".
                ResetPageText();
            }
        }

        public DescriptionSource Source
        {
            get { return source; }
        }

        public string Filename
        {
            get { return this._filename; }
        }

        #endregion Properties

        #region Constructors

        public DescriptionControl()
        {
            IsEditor = false;

            // Must run before the view box is added, because pdfViewBoxPanel comes from the
            // markup.
            InitializeComponent();

            // Create and add PDFViewBox2 at runtime
            pdfViewBox = new PDFViewBox2();
            // Keeps the page total label in step with documents the view box loads.
            pdfViewBox.PageCountChanged += PDFViewBox_PageCountChanged;
            pdfViewBoxPanel.Children.Add(pdfViewBox);
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Clears the cached file, then shows plain text; the PDF panel and command bar keep their
        /// current visibility.
        /// </summary>
        public void SetText(string text)
        {
            ClearText();

            this.textControlViewer.IsVisible = true;
            this.textControlViewer.LoadPlainText(text);
            _filename = string.Empty;
        }

        /// <summary>
        /// Works in two phases: the first decides whether to clear the viewer, clearing unless the
        /// resolved file path equals _filename; the second chooses PDF or text mode and fills it.
        /// With test configuration, the file comes from the definition's source type and reference
        /// document ID; otherwise it comes from the source's TextSource and TextReference.
        /// </summary>
        public void SetSource(WorkbenchDiagnostic diagnostic, DescriptionSource descriptionSource, string defaultText, bool isRTF)
        {
            _diagnostic = diagnostic;
            this.source = descriptionSource;

            // An empty rather than null root keeps later path combining working when no diagnostic
            // is given.
            this.RootPath = diagnostic?.RootPath ?? string.Empty;

            // With nothing cached there is no loaded file to keep, so the viewer is cleared.
            if (source != null && _filename != string.Empty)
            {
                if (source.UseTestConfiguration)
                {
                    TextSourceType textSource;
                    if (source.Definition != null)
                        textSource = source.Definition.SourceType.ToTextSourceType();
                    else
                        textSource = TextSourceType.Default;

                    if ((textSource == TextSourceType.ReferenceDocument) ||
                        (textSource == TextSourceType.DetectionReferenceDocument))
                    {
                        if (diagnostic != null)
                        {
                            if (source.Definition != null)
                            {
                                DocumentReference document = diagnostic.DocumentReferences.FindReferenceByID(source.Definition.ReferenceDocumentID);
                                if (document != null)
                                {
                                    string fname = document.Filename;
                                    if (!string.IsNullOrWhiteSpace(fname))
                                    {
                                        // A null root uses the name alone; otherwise e.g. root
                                        // "docs" and name "a.rtf" combine to "docs/a.rtf" with the
                                        // platform separator.
                                        string filename = rootPath != null ? System.IO.Path.Combine(rootPath, fname) : fname;
                                        // The same file stays loaded, so FillText can later skip
                                        // reading it again.
                                        if (this._filename != filename)
                                            ClearText();
                                    }
                                    else
                                        ClearText();
                                }
                                else
                                    ClearText();
                            }
                            else
                                ClearText();
                        }
                        else
                            ClearText();
                    }
                    else
                        ClearText();
                }
                else
                {
                    // For all three file-like kinds the non-test path treats TextReference as the
                    // file name.
                    if ((this.source.TextSource == TextSourceType.ReferenceDocument) ||
                        (this.source.TextSource == TextSourceType.DetectionReferenceDocument) || 
                        (this.source.TextSource == TextSourceType.File))
                    {
                        string fname = this.source.TextReference;
                        if (!string.IsNullOrWhiteSpace(fname))
                        {
                            string filename = rootPath != null ? System.IO.Path.Combine(rootPath, fname) : fname;
                            if (this._filename != filename)
                                ClearText();
                        }
                        else
                            ClearText();
                    }
                    else
                        ClearText();
                }
            }
            else
                ClearText();

            // Without a source the page defaults to 1.
            int page = descriptionSource != null ? descriptionSource.Page : 1;

            // No source: text mode with the default text, and the view box is detached by passing
            // null.
            if (source == null)
            {
                textControlViewer.IsVisible = true;
                CommandBar.IsVisible = false;
                pdfViewBoxPanel.IsVisible = false;
                pdfViewBox.SetSource(diagnostic, null);

                if (isRTF)
                    textControlViewer.LoadRichText(defaultText);
                else
                    textControlViewer.LoadPlainText(defaultText);

                _filename = string.Empty;
            }
            else if ((source.TextSource == TextSourceType.File) ||
                (source.TextSource == TextSourceType.ReferenceDocument) ||
                (source.TextSource == TextSourceType.DetectionReferenceDocument))
            {
                // The name is resolved only to test for a ".pdf" ending below; it stays empty when
                // the reference cannot be found or there is no diagnostic.
                string fname = string.Empty;
                StreamType fileType = source.FileType;

                if (source.TextSource == TextSourceType.File)
                    fname = source.TextReference;
                else if ((source.TextSource == TextSourceType.ReferenceDocument) ||
                    (source.TextSource == TextSourceType.DetectionReferenceDocument))
                {
                    DocumentReference reference = diagnostic?.DocumentReferences.FindReferenceByID(this.source.DocumentReferenceID);
                    if (reference != null)
                        fname = reference.Filename;
                }

                // The PDF stream types force PDF mode whatever the name; otherwise a name ending
                // in ".pdf" in any case, e.g. "Spec.PDF", also selects it.
                switch (fileType)
                {
                    case StreamType.AdobePDF:
                    case StreamType.AdobePDFA:
                        textControlViewer.IsVisible = false;
                        CommandBar.IsVisible = true;
                        pdfViewBoxPanel.IsVisible = true;
                        pdfViewBox.SetSource(diagnostic, descriptionSource);
                        // The page is set after the view box has its source, and the search box is
                        // emptied for the new document.
                        this.CurrentPage = page;
                        TSTextBox_SearchText.Text = string.Empty;
                        break;

                    default:
                        if (!string.IsNullOrWhiteSpace(fname) && fname.ToLower().EndsWith(".pdf"))
                        {
                            textControlViewer.IsVisible = false;
                            CommandBar.IsVisible = true;
                            pdfViewBoxPanel.IsVisible = true;
                            pdfViewBox.SetSource(diagnostic, descriptionSource);
                            this.CurrentPage = page;
                            TSTextBox_SearchText.Text = string.Empty;
                        }
                        else
                        {
                            textControlViewer.IsVisible = true;
                            CommandBar.IsVisible = false;
                            pdfViewBoxPanel.IsVisible = false;
                            pdfViewBox.SetSource(diagnostic, null);
                            // Non-PDF files are loaded as text by FillText using the root path set
                            // above.
                            FillText(defaultText, this.RootPath, isRTF);
                            _filename = string.Empty;
                        }
                        break;
                }
            }
            else
            {
                // Remaining source types, such as default or specified text, are shown in text
                // mode through FillText.
                textControlViewer.IsVisible = true;
                CommandBar.IsVisible = false;
                pdfViewBoxPanel.IsVisible = false;
                pdfViewBox.SetSource(diagnostic, null);
                FillText(defaultText, this.RootPath, isRTF);
            }
        }

        /// <summary>
        /// Empties the viewer and forgets the cached path, so the next FillText reloads even the
        /// same file.
        /// </summary>
        public void ClearText()
        {
            textControlViewer?.LoadPlainText(string.Empty);
            _filename = string.Empty;
        }

        /// <summary>
        /// Picks the source type and file reference, then loads the matching content. Test
        /// configuration is used only when a definition exists; then reference documents are looked
        /// up through _diagnostic. Otherwise the source's own TextSource and TextReference are
        /// used.
        /// </summary>
        private void FillText(string defaultText, string rootPath, bool isRTF)
        {
            try
            {
                if (source == null)
                {
                    if (isRTF)
                        textControlViewer.LoadRichText(defaultText);
                    else
                        textControlViewer.LoadPlainText(defaultText);
                    _filename = string.Empty;
                }
                else
                {
                    TextSourceType textSourceType;
                    string reference = string.Empty;

                    if (source.UseTestConfiguration && source.Definition != null)
                    {
                        textSourceType = source.Definition.SourceType.ToTextSourceType();
                        if (((textSourceType == TextSourceType.ReferenceDocument) ||
                            (textSourceType == TextSourceType.DetectionReferenceDocument)) && (_diagnostic != null))
                        {
                            DocumentReference documentRef = _diagnostic.DocumentReferences.FindReferenceByID(source.Definition.ReferenceDocumentID);
                            if (documentRef != null)
                                reference = documentRef.Filename;
                        }
                    }
                    else
                    {
                        textSourceType = source.TextSource;
                        reference = source.TextReference;
                    }

                    switch (textSourceType)
                    {
                        case TextSourceType.Default:
                            if (isRTF)
                                textControlViewer.LoadRichText(defaultText);
                            else
                                textControlViewer.LoadPlainText(defaultText);
                            _filename = string.Empty;
                            break;

                        case TextSourceType.ReferenceDocument:
                        case TextSourceType.DetectionReferenceDocument:
                        case TextSourceType.File:
                            if (!string.IsNullOrWhiteSpace(reference))
                            {
                                string filename = System.IO.Path.Combine(rootPath, reference);
                                string extension = System.IO.Path.GetExtension(reference).ToLower();
                                // PDFs and files that do not exist leave the viewer empty; PDFs
                                // are shown by the view box instead.
                                if ((extension != ".pdf") && System.IO.File.Exists(filename))
                                {
                                    // Only a different path is read from disk; the same path keeps
                                    // the content already shown.
                                    if (_filename != filename)
                                    {
                                        textControlViewer.LoadFile(filename);
                                        _filename = filename;
                                    }
                                }
                                else
                                {
                                    textControlViewer.LoadPlainText(string.Empty);
                                    _filename = string.Empty;
                                }
                            }
                            else
                            {
                                textControlViewer.LoadPlainText(string.Empty);
                                _filename = string.Empty;
                            }
                            break;

                        case TextSourceType.Specified:
                            // Null or zero-length specified data gives an empty viewer; any other
                            // bytes are handed to the viewer as binary data.
                            if ((this.source.SpecifedText == null) || (this.source.SpecifedText.Length == 0))
                                this.textControlViewer.LoadPlainText(string.Empty);
                            else
                                this.textControlViewer.LoadBinaryData(this.source.SpecifedText);
                            _filename = string.Empty;
                            break;

                        default:
                            // Unlisted source types show the default text as plain text, even when
                            // isRTF is true.
                            textControlViewer.LoadPlainText(defaultText);
                            _filename = string.Empty;
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                string message = e.Message;
            }
        }

        /// <summary>
        /// At the first page the click only disables the button instead of going below 1.
        /// </summary>
        private void TSButton_PageUp_Click(object sender, RoutedEventArgs e)
        {
            if (currentPage <= 1)
            {
                TSButton_PageUp.IsEnabled = false;
                return;
            }

            CurrentPage -= 1;
        }

        private void TSButton_PageDown_Click(object sender, RoutedEventArgs e)
        {
            // At the last page the click only disables the button instead of going past the total.
            if (currentPage >= pageCount)
            {
                TSButton_PageDown.IsEnabled = false;
                return;
            }

            CurrentPage += 1;
        }

        private void TSTextBox_Page_KeyDown(object sender, KeyEventArgs e)
        {
            if (settingValue)
                return;

            // Enter commits the typed page; other keys just edit the box.
            if (e.Key == Key.Enter)
            {
                TryNavigateToPage();
            }
        }

        private void TSTextBox_Page_LostFocus(object sender, FocusChangedEventArgs e)
        {
            if (settingValue) return;

            // Leaving the box also commits, so a typed page is not lost when the user clicks
            // elsewhere.
            TryNavigateToPage();
        }

        /// <summary>
        /// Accepts only an integer from 1 to PageCount that differs from the current page. With 10
        /// pages on page 2, "4" navigates, while "0", "11", "2" or "abc" restore "2" in the box.
        /// </summary>
        private void TryNavigateToPage()
        {
            if (int.TryParse(TSTextBox_Page.Text, out int value))
            {
                if (value != CurrentPage && value > 0 && value <= PageCount)
                {
                    CurrentPage = value;
                    return;
                }
                else
                {
                    ResetPageText(); // snap back if invalid or same
                }
            }
            else
            {
                ResetPageText(); // snap back if not a number
            }
        }

        private void ResetPageText()
        {
            try
            {
                // Any failure while writing the page text is ignored.
                TSTextBox_Page.Text = currentPage.ToString();
            }
            catch
            {
            }
        }

        private void ToolStrip_ZoomOut_Click(object sender, RoutedEventArgs e)
        {
            // Zoom out multiplies by 0.8 and zoom in by 1.25, which are reciprocal: 100 becomes 80
            // and back to 100.
            this.pdfViewBox.Zoom *= 0.8;

            SetZoomValue();
        }

        private void ToolStrip_ZoomIn_Click(object sender, RoutedEventArgs e)
        {
            this.pdfViewBox.Zoom *= 1.25;

            SetZoomValue();
        }

        private void SetZoomValue()
        {
            this.settingZoom = true;
            // Rounds to a whole percent, e.g. 156.25 shows as "156%".
            this.TSTextBox_ZoomPct.Text = $"{this.pdfViewBox.Zoom:0}%";
            this.settingZoom = false;
        }

        /// <summary>
        /// Menu headers are either percentages or fit names. E.g. "150 %" trims to "150 " and then
        /// "150", giving a custom zoom of 150. "Fit Page" and "Fit Width" set fit modes, and any
        /// other header changes nothing but still refreshes the zoom text and toggles.
        /// </summary>
        private void ZoomMenu_Click(object sender, Avalonia.Interactivity.RoutedEventArgs e)
        {
            if (!(sender is MenuItem menuItem))
                return;

            string headerText = menuItem.Header?.ToString()?.Trim().TrimEnd('%').Trim() ?? string.Empty;

            if (string.IsNullOrEmpty(headerText))
                return;

            // Parsing uses the current culture's number format.
            if (double.TryParse(headerText, out var value))
            {
                this.pdfViewBox.Zoom = value;
                this.pdfViewBox.ZoomMode = PDFZoomMode.Custom;
            }
            else if (headerText == "Fit Page")
            {
                this.pdfViewBox.ZoomMode = PDFZoomMode.FitVisible;
            }
            else if (headerText == "Fit Width")
            {
                this.pdfViewBox.ZoomMode = PDFZoomMode.FitWidth;
            }

            SetZoomValue(); // update zoom UI

            SetZoomModeControls();
        }

        private void TSTextBox_ZoomPct_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                ApplyZoomFromTextBox();
            }
        }

        private void TSTextBox_ZoomPct_LostFocus(object sender, FocusChangedEventArgs e)
        {
            ApplyZoomFromTextBox();
        }

        private void ApplyZoomFromTextBox()
        {
            if (settingZoom)
                return;

            // Every "%" is removed first, so "125%" gives 125; unlike the menu, this does not set
            // the custom zoom mode. Text that does not parse is left as typed.
            if (double.TryParse(this.TSTextBox_ZoomPct.Text?.Replace("%", ""), out double value))
            {
                this.pdfViewBox.Zoom = value;
                this.SetZoomValue();
            }
        }

        private void TSButton_FitWidth_Click(object sender, RoutedEventArgs e)
        {
            // Fit width and fit page act as exclusive toggles, so checking one unchecks the other.
            this.pdfViewBox.ZoomMode = PDFZoomMode.FitWidth;
            this.TSButton_FitWidth.IsChecked = true;
            this.TSButton_FitPage.IsChecked = false;

            this.SetZoomValue();
        }

        private void TSButton_FitPage_Click(object sender, RoutedEventArgs e)
        {
            this.pdfViewBox.ZoomMode = PDFZoomMode.FitVisible;
            this.TSButton_FitPage.IsChecked = true;
            this.TSButton_FitWidth.IsChecked = false;

            this.SetZoomValue();
        }

        /// <summary>
        /// Brings the fit toggles in line with the view box mode; a custom zoom unchecks both, and
        /// any other mode leaves them as they are.
        /// </summary>
        private void SetZoomModeControls()
        {
            switch(this.pdfViewBox.ZoomMode)
            {
                case PDFZoomMode.FitVisible:
                    this.TSButton_FitPage.IsChecked = true;
                    this.TSButton_FitWidth.IsChecked = false;
                    break;

                case PDFZoomMode.FitWidth:
                    this.TSButton_FitPage.IsChecked = false;
                    this.TSButton_FitWidth.IsChecked = true;
                    break;

                case PDFZoomMode.Custom:
                    this.TSButton_FitPage.IsChecked = false;
                    this.TSButton_FitWidth.IsChecked = false;
                    break;
            }
        }

        private void TSButton_Find_Click(object sender, RoutedEventArgs e)
        {
            // Earlier results are cleared first, so an empty or blank search only removes
            // highlights.
            this.pdfViewBox.ClearSearch();

            string text = this.TSTextBox_SearchText.Text;
            if (!string.IsNullOrWhiteSpace(text))
            {
                this.pdfViewBox.Find(text);
                // The view box moves to the match, and its page is copied back so the buttons and
                // page box follow.
                this.CurrentPage = this.pdfViewBox.CurrentPage;
            }
        }

        public event EventHandler TXTextChanged;
        /// <summary>
        /// Raises TXTextChanged; derived classes may override this to add behaviour before or after
        /// raising the event.
        /// </summary>
        protected virtual void OnTXTextChanged()
        {
            TXTextChanged?.Invoke(this, EventArgs.Empty);
        }

        private void PDFViewBox_PageCountChanged(object sender, EventArgs e)
        {
            // Copies the view box total through the setter so the "/ N" label updates.
            this.PageCount = this.pdfViewBox.PageCount;
        }

        #endregion Methods
    }
}
