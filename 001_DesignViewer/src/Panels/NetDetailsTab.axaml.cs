/*
 * Code-behind for a user control whose constructor only loads its XAML layout.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using DesignViewer.Controls;
using DesignViewer.ViewModels;

namespace DesignViewer.Panels;

public partial class NetDetailsTab : UserControl
{
    public NetDetailsTab()
    {
        // Loads the paired markup; named child controls exist only after this call.
        InitializeComponent();
    }
}
