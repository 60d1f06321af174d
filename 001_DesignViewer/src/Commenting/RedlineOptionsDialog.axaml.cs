/*
 * Lets the user edit seven publisher and version fields kept in static RedlineOptions properties.
 * The constructor copies their current values into matching text boxes. Each text-changed handler
 * then writes its own box back to one property as the user types. Because of this, the dialog has
 * no apply or cancel step.
 */
using System;
using Avalonia.Controls;
using Avalonia.Interactivity;

namespace DesignViewer.Commenting
{
    /// <summary>
    /// Dialog for entering the publisher options and version details used for
    /// new Redline files.  Every edit is stored immediately in the static
    /// RedlineOptions properties, so the values are shown again the next time
    /// the dialog is opened.
    /// </summary>
    public partial class RedlineOptionsDialog : Window
    {
        public RedlineOptionsDialog()
        {
            // The named text boxes are only set up by InitializeComponent, so it must run before
            // any of them is filled.
            InitializeComponent();

            TextBox_PublisherName.Text = RedlineOptions.PublisherName;
            TextBox_PublisherDescription.Text = RedlineOptions.PublisherDescription;
            TextBox_PublisherLocation.Text = RedlineOptions.PublisherLocation;
            TextBox_PublisherContact.Text = RedlineOptions.PublisherContact;
            TextBox_VersionRevision.Text = RedlineOptions.VersionRevision;
            TextBox_VersionPurpose.Text = RedlineOptions.VersionPurpose;
            TextBox_VersionHistory.Text = RedlineOptions.VersionHistory;
        }

        private void OnPublisherNameChanged(object? sender, TextChangedEventArgs e)
        {
            // A null Text is stored as an empty string, so none of the handlers ever writes null
            // into the options.
            RedlineOptions.PublisherName = TextBox_PublisherName.Text ?? String.Empty;
        }

        private void OnPublisherDescriptionChanged(object? sender, TextChangedEventArgs e)
        {
            RedlineOptions.PublisherDescription = TextBox_PublisherDescription.Text ?? String.Empty;
        }

        private void OnPublisherLocationChanged(object? sender, TextChangedEventArgs e)
        {
            RedlineOptions.PublisherLocation = TextBox_PublisherLocation.Text ?? String.Empty;
        }

        private void OnPublisherContactChanged(object? sender, TextChangedEventArgs e)
        {
            RedlineOptions.PublisherContact = TextBox_PublisherContact.Text ?? String.Empty;
        }

        private void OnVersionRevisionChanged(object? sender, TextChangedEventArgs e)
        {
            RedlineOptions.VersionRevision = TextBox_VersionRevision.Text ?? String.Empty;
        }

        private void OnVersionPurposeChanged(object? sender, TextChangedEventArgs e)
        {
            RedlineOptions.VersionPurpose = TextBox_VersionPurpose.Text ?? String.Empty;
        }

        private void OnVersionHistoryChanged(object? sender, TextChangedEventArgs e)
        {
            RedlineOptions.VersionHistory = TextBox_VersionHistory.Text ?? String.Empty;
        }

        private void OnCloseClick(object? sender, RoutedEventArgs e)
        {
            // Closing changes nothing else, since the options already hold each edit, and there is
            // no way here to restore the values shown when the dialog opened.
            Close();
        }
    }
}
