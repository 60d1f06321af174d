/*
 * Avalonia user control whose constructor only builds its content from the matching XAML markup.
 */
using Avalonia.Controls;

namespace DesignViewer
{
    public partial class DesignPropertiesPanel : UserControl
    {
        public DesignPropertiesPanel()
        {
            InitializeComponent();
        }
    }
}
