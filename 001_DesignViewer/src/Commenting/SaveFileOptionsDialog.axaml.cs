/*
 * Lets the user edit a comments collection's redline revision, purpose and history before saving.
 * The collection constructor copies those three values into the text boxes. OK writes the box text
 * back into that same collection and closes with true. Cancel closes with false and leaves the
 * collection untouched.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;

namespace DesignViewer.Commenting;

/// <summary>
/// Publisher options dialog window used to save Comments Files
/// </summary>
public partial class SaveFileOptionsDialog : Window
{
    /// <summary>
    /// Null box text reads as an empty string, so the setters in OnOkClick never receive null.
    /// </summary>
    public string Revision => TextBox_VersionRevision.Text ?? string.Empty;
    public string Purpose => TextBox_VersionPurpose.Text ?? string.Empty;
    public string History => TextBox_VersionHistory.Text ?? string.Empty;
    public eXpressCommentsCollection? eXpressComments { get; set; }

    public SaveFileOptionsDialog()
    {
        InitializeComponent();
    }


    public SaveFileOptionsDialog(eXpressCommentsCollection commentsCollection)
        : this()
    {
        eXpressComments = commentsCollection;
        TextBox_VersionRevision.Text = commentsCollection.RedlineVersion.Revision;
        TextBox_VersionPurpose.Text = commentsCollection.RedlineVersion.Purpose;
        TextBox_VersionHistory.Text = commentsCollection.RedlineVersion.History;
    }

    private void OnOkClick(object? sender, RoutedEventArgs e)
    {
        // When the parameterless constructor was used, no collection is set, so OK only closes the
        // window.
        if (eXpressComments != null)
        {
            eXpressComments.RedlineVersion.Revision = Revision;
            eXpressComments.RedlineVersion.Purpose = Purpose;
            eXpressComments.RedlineVersion.History = History;
        }

        Close(true);
    }

    private void OnCancelClick(object? sender, RoutedEventArgs e)
    {
        Close(false);
    }
}
