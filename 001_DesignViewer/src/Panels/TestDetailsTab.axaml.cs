/*
 * Code-behind for a user control whose layout comes from AXAML markup.
 */
using Avalonia.Controls;

namespace DesignViewer.Panels;

public partial class TestDetailsTab : UserControl
{
    public TestDetailsTab()
    {
        // Builds the child controls from the markup.
        InitializeComponent();
    }
}
