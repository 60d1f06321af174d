/*
 * Avalonia window whose constructor only loads its XAML-defined layout.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace DesignViewer.Views
{
    public partial class ColorLegendWindow : Window
    {
        public ColorLegendWindow()
        {
            // Named controls exist only after this call.
            InitializeComponent();
        }
    }
}
