using global::Avalonia.Markup.Xaml;

namespace DesignViewer.Panels
{
    public partial class PortDetailsTab : global::Avalonia.Controls.UserControl
    {
        public PortDetailsTab()
        {
            // Loads the markup that builds the grid and its bindings; without it the tab shows
            // nothing.
            InitializeComponent(true);
        }

        // InitializeComponent is the one the Avalonia name generator writes for this class.
    }
}
