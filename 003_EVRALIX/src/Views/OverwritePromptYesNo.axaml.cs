namespace EVRALIX.Views
{
    using Avalonia.Controls;
    using Avalonia.Interactivity;

    /// <summary>
    /// Overwrite confirm file dialog window handler.
    /// </summary>
    public partial class OverwritePromptYesNo : Window
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public OverwritePromptYesNo()
        {
            this.InitializeComponent();
            this.FilePath = "All Files";

            // The XAML compiles its FilePath binding against this window type, so the window must
            // be its own DataContext. FilePath raises no change notice, so it is set first.
            this.DataContext = this;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="filename"> name of file to display. </param>
        public OverwritePromptYesNo(string filename)
        {
            this.InitializeComponent();
            this.FilePath = filename;

            this.DataContext = this;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="title"> Title of dialog. </param>
        /// <param name="filename"> name of file to display. </param>
        public OverwritePromptYesNo(string title, string filename)
        {
            this.InitializeComponent();
            // Replaces the XAML default title, "Overwrite Confirmation".
            this.Title = title;
            this.FilePath = filename;

            this.DataContext = this;
        }

        /// <summary>
        /// Gets an enumerated value indicating the response to the overwrite check.
        /// </summary>
        public OverwritePromptYesNo.Overwrite Results { get; private set; } = OverwritePromptYesNo.Overwrite.No;

        /// <summary>
        /// Gets or sets name of file.
        /// </summary>
        public string FilePath { get; set; } = string.Empty;

        /// <summary>
        /// Button_Yes click event handler.
        /// </summary>
        /// <param name="sender"> The sender, not used. </param>
        /// <param name="e"> The args, not used. </param>
        private void Button_Yes_Click(object sender, RoutedEventArgs e)
        {
            // Results is set before Close so a caller reading it after the dialog closes sees this
            // choice.
            this.Results = OverwritePromptYesNo.Overwrite.Yes;

            this.Close();
        }

        /// <summary>
        /// Button_No click event handler.
        /// </summary>
        /// <param name="sender"> The sender, not used. </param>
        /// <param name="e"> The args, not used. </param>
        private void Button_No_Click(object sender, RoutedEventArgs e)
        {
            this.Results = OverwritePromptYesNo.Overwrite.No;

            this.Close();
        }

        ////Enum used to display what overwrite status the overwrite prompt is reporting.
        public enum Overwrite
        {
            /// <summary>
            /// Yes comes first; Results holds No until a button sets it.
            /// </summary>
            Yes,
            No
        }
    }
}
