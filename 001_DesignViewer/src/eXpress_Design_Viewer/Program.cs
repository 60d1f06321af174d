using System;
using Avalonia;

namespace eXpress_Design_Viewer;

/// <summary>
/// Provides the entry point for the Avalonia desktop application.
/// </summary>
/// <remarks>The <see cref="Program"/> class initializes and configures the Avalonia application, enabling
/// platform detection, adding Inter font, and running the app with classic desktop styling. It is the only entry
/// point for launching the application and handles command-line arguments passed during startup.</remarks>
internal sealed class Program
{
    // Initialization code. Don't use any Avalonia, third-party APIs or any
    // SynchronizationContext-reliant code before AppMain is called: things aren't initialized
    // yet and stuff might break.
    [STAThread]
    /// <summary>
    /// Starts and configures the Avalonia application with classic desktop styling.
    /// </summary>
    /// <param name="args">An array of command-line arguments to pass to the application entry point.</param>
    public static void Main(string[] args) => BuildAvaloniaApp()
        .StartWithClassicDesktopLifetime(args);

    // Avalonia configuration, don't remove; also used by visual designer.
    /// <summary>
    /// Creates and configures an Avalonia application builder for the specified application type.
    /// </summary>
    /// <returns>An <see cref="AppBuilder"/> instance configured with platform detection, the Inter font, and trace logging at
    /// the warning level.</returns>
    public static AppBuilder BuildAvaloniaApp()
     => AppBuilder.Configure<App>()
    .UsePlatformDetect()
    .WithInterFont()
    .LogToTrace();
}
