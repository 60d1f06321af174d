/*
 * Avalonia user control whose constructor builds its XAML-declared layout.
 */
using Avalonia.Controls;
using DesignViewer.Controls;

namespace DesignViewer.Panels;

public partial class ObjectDetailsTab : UserControl
{
    public ObjectDetailsTab()
    {
        InitializeComponent();
    }
}
