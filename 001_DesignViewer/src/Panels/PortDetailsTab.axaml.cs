using global::Avalonia.Markup.Xaml;

namespace DesignViewer.Panels
{
    public class PortDetailsTab : global::Avalonia.Controls.UserControl
    {
        public PortDetailsTab()
        {
            // Loads the markup that builds the grid and its bindings; without it the tab shows
            // nothing.
            InitializeComponent(true);
        }

        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "12.0.3.0")]
        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverageAttribute]
        public void InitializeComponent(bool loadXaml = true)
        {
            if (loadXaml)
            {
                global::Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
            }
        }
    }
}
