/*
 * Code-behind for an Avalonia window that forwards text box focus events and its own closing to a
 * RedlineListViewModel.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using DesignViewer.ViewModels;
using System;

namespace DesignViewer.Views;

public partial class RedlineListWindow : Window
{
    public RedlineListWindow()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Chains to the parameterless constructor, so the XAML is loaded before the view model becomes
    /// the DataContext.
    /// </summary>
    public RedlineListWindow(RedlineListViewModel viewModel) : this()
    {
        DataContext = viewModel;
    }

    /// <summary>
    /// Without a RedlineListViewModel as DataContext, the cast yields null and nothing happens.
    /// </summary>
    private void TextBox_CurrentValue_GotFocus(object? sender, RoutedEventArgs e)
    {
        (DataContext as RedlineListViewModel)?.OnCurrentValueFocused();
    }

    private void TextBox_ProposedValue_GotFocus(object? sender, RoutedEventArgs e)
    {
        (DataContext as RedlineListViewModel)?.OnProposedValueFocused();
    }

    /// <summary>
    /// Lets the view model clean up once the window has closed.
    /// </summary>
    protected override void OnClosed(EventArgs e)
    {
        (DataContext as RedlineListViewModel)?.Cleanup();
        base.OnClosed(e);
    }
}
