/*
 * Code-behind for the design comments tab, which only loads the view's markup.
 */
using Avalonia.Controls;
using Avalonia.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DesignLibrary;
using DesignViewer.ViewModels;

namespace DesignViewer.Views.Tabs;

public partial class DesignCommentsView : UserControl
{
    public DesignCommentsView()
    {
        InitializeComponent();
    }
}
