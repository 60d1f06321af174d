/*
 * Avalonia user control whose constructor only builds its markup-defined layout.
 */
using Avalonia.Controls;

namespace DesignViewer.Panels
{
    public partial class ObjectBatchChangesTab : UserControl
    {
        public ObjectBatchChangesTab()
        {
            InitializeComponent();
        }
    }
}
