/*
 * Asks whether to overwrite a file: each button stores its choice in Results and closes the
 * window, so the caller reads Results after the dialog closes.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;

namespace EVRALIX.Views;

public partial class OverwritePrompt : Window
{
    public enum Overwrite
    {
        All,
        Yes,
        No,
    }
    /// <summary>
    /// Closing the window without a button leaves the default, No, so nothing is overwritten.
    /// </summary>
    public Overwrite Results { get; private set; } = Overwrite.No;
    public string FilePath { get; set; } = string.Empty;


    public OverwritePrompt()
    {
        InitializeComponent();
        // Without a file name the prompt shows "All Files" in place of a path.
        FilePath = "All Files";
        DataContext = this;
    }

    public OverwritePrompt(string filename)
    {
        InitializeComponent();
        FilePath = filename;
        // FilePath raises no change notice, so it is set before DataContext for the bindings to
        // read its final value.
        DataContext = this;
    }


    public OverwritePrompt(string title, string filename)
    {
        InitializeComponent();
        Title = title;
        FilePath = filename;
        DataContext = this;
    }

    private void Button_All_Click(object? sender, RoutedEventArgs e)
    {
        Results = Overwrite.All;
        Close();
    }

    private void Button_Yes_Click(object? sender, RoutedEventArgs e)
    {
        Results = Overwrite.Yes;
        Close();
    }

    private void Button_No_Click(object? sender, RoutedEventArgs e)
    {
        Results = Overwrite.No;
        Close();
    }
}
