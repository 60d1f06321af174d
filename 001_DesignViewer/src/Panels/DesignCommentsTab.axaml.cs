/*
 * Code-behind for a user control whose constructor loads its markup-defined layout.
 */
using Avalonia.Controls;

namespace DesignViewer.Panels
{
    public partial class DesignCommentsTab : UserControl
    {
        public DesignCommentsTab()
        {
            InitializeComponent();
        }
    }
}
