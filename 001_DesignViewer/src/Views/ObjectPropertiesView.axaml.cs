  /*
   * Avalonia user control whose code-behind only loads its XAML-defined layout.
   */
  using Avalonia.Controls;


  namespace DesignViewer.Views
  {
      public partial class ObjectPropertiesView : UserControl
      {
          public ObjectPropertiesView()
          {
              // Builds the child controls from the paired XAML markup.
              InitializeComponent();
          }
      }
  }
