/*
 * Avalonia user control whose content comes from its paired AXAML markup.
 */
using Avalonia.Controls;

namespace DesignViewer.DesignProperties;

public partial class NetPanel : UserControl
{
    public NetPanel()
    {
        // Skipping this call leaves the control without its markup-defined children.
        InitializeComponent();
    }
}
