/*
 * Loads the XAML-defined application resources. On a classic desktop lifetime, it then creates the
 * main window bound to a new MainWindowViewModel and makes sure that view model's layout is closed
 * on shutdown.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml;
using CommunityToolkit.Mvvm.ComponentModel;
using DesignViewer.Services;
using DesignViewer.ViewModels;
using DesignViewer.Views;

namespace eXpress_Design_Viewer;

/// <summary>
/// Application object that handles startup and shutdown of the app.
/// </summary>
public class App : Application
{
    /// <inheritdoc />
    public override void Initialize()
    {
        AvaloniaXamlLoader.Load(this);
    }

    /// <inheritdoc />
    public override void OnFrameworkInitializationCompleted()
    {
        if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            MainWindowViewModel viewModel = new();

            MainWindow mainWindow = new()
            {
                DataContext = viewModel,
            };

            // CloseLayout is hooked both to the window starting to close and to the desktop Exit
            // event, so it may be called twice during one shutdown.
            mainWindow.Closing += (_, _) => viewModel.CloseLayout();
            desktop.MainWindow = mainWindow;

            desktop.Exit += (_, _) => viewModel.CloseLayout();
        }

        base.OnFrameworkInitializationCompleted();
    }
}
