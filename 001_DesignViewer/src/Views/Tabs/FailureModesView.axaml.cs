/*
 * Code-behind for the failure modes tab, which only loads its markup.
 */
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Threading;
using DesignLibrary;
using DesignViewer.ViewModels;

namespace DesignViewer.Views.Tabs;

public partial class FailureModesView : UserControl
{
    public FailureModesView()
    {
        InitializeComponent();
    }
}
