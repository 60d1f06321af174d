/*
 * Holds the fields of the selected design comment for display and editing. Title, revision,
 * status, contact and description each have a text, a foreground brush and a redline flag, and one
 * read-only flag covers the whole comment. The revert commands are get-only properties without
 * initializers, so a constructor of this partial class has to assign them.
 */
using Avalonia.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EvralixSoftwareProyects.ClassLibrary.ExtInformation;
using EVRALIXProject;
using System.Windows.Input;

namespace DesignViewer.ViewModels
{
    public partial class DesignCommentsTabViewModel : ViewModelBase
    {
        // --- Comment Details Properties ---
        [ObservableProperty]
        private string commentTitle = string.Empty;

        /// <summary>
        /// Each text field has a brush like this one, starting black, that the view uses to color
        /// that field's text.
        /// </summary>
        [ObservableProperty]
        private IBrush commentTitleForeground = Brushes.Black; // e.g., red if modified

        /// <summary>
        /// Starts false, so a freshly shown comment marks no field as changed until something sets
        /// these flags.
        /// </summary>
        [ObservableProperty]
        private bool titleHasRedline = false;

        /// <summary>
        /// A single flag for all five fields, unlike the per-field brushes and redline flags.
        /// </summary>
        [ObservableProperty]
        private bool isCommentReadOnly= false;

        [ObservableProperty]
        private string commentRevision = string.Empty;

        [ObservableProperty]
        private IBrush commentRevisionForeground = Brushes.Black;

        [ObservableProperty]
        private bool revisionHasRedline = false;

        [ObservableProperty]
        private string commentStatus = string.Empty;

        [ObservableProperty]
        private IBrush commentStatusForeground = Brushes.Black;

        [ObservableProperty]
        private bool statusHasRedline = false;

        [ObservableProperty]
        private string commentContact = string.Empty;

        [ObservableProperty]
        private IBrush commentContactForeground = Brushes.Black;

        [ObservableProperty]
        private bool contactHasRedline = false;

        [ObservableProperty]
        private string commentDescription = string.Empty;

        [ObservableProperty]
        private IBrush commentDescriptionForeground = Brushes.Black;

        [ObservableProperty]
        private bool descriptionHasRedline = false;

        // --- Commands to Revert ---
        public ICommand RevertTitleCommand { get; }
        /// <summary>
        /// Each revert command matches one field's text, brush and redline flag, in the same order
        /// as the properties above.
        /// </summary>
        public ICommand RevertRevisionCommand { get; }
        public ICommand RevertStatusCommand { get; }
        public ICommand RevertContactCommand { get; }
        public ICommand RevertDescriptionCommand { get; }
    }
}
