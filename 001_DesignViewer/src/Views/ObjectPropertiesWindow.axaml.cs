/*
 * Window that builds a properties view model for a given design document, binds it as DataContext,
 * and detaches it on close.
 */
using System;
using Avalonia.Controls;
using DesignViewer.ViewModels;

namespace DesignViewer.Views;

public partial class ObjectPropertiesWindow : Window
{
    /// <summary>
    /// Stays null when the parameterless constructor is used, hence the null-conditional Detach in
    /// OnClosed.
    /// </summary>
    private ObjectPropertiesViewModel? _vm;

    public ObjectPropertiesWindow()
    {
        InitializeComponent();
    }

    public ObjectPropertiesWindow(DesignDocumentViewModel document) : this()
    {
        _vm = new ObjectPropertiesViewModel();
        _vm.SetDocument(document);
        DataContext = _vm;
    }

    protected override void OnClosed(EventArgs e)
    {
        _vm?.Detach();
        base.OnClosed(e);
    }
}
