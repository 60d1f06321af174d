/*
 * Avalonia user control code-behind; its constructor loads the paired XAML layout.
 */
using Avalonia.Controls;

namespace DesignViewer.DesignProperties;

public partial class IoFlagPanel : UserControl
{
    public IoFlagPanel()
    {
        InitializeComponent();
    }
}
