using Avalonia.Controls;
using DesignViewer.ViewModels;

namespace DesignViewer;

/// <summary>
/// Window for print settings dialog.
/// </summary>
public partial class PrintDialog : Window
{
    public PrintDialog()
    {
        InitializeComponent();
    }

    /// <summary>
    /// DataContext must be set before the window opens; otherwise no close action is wired and
    /// printers never load.
    /// </summary>
    protected override void OnOpened(System.EventArgs e)
    {
        base.OnOpened(e);

        // Wire up the view model's close action
        if (DataContext is PrintDialogViewModel vm)
        {
            vm.SetCloseAction(() => Close());
            vm.LoadPrinters();
        }
    }
}
