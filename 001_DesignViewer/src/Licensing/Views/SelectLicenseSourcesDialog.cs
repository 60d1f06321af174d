using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Layout;

namespace EVRALIX.Licensing.Views;

/// <summary>
/// Dialog for the licence sources of a SelectLicenseSourcesViewModel DataContext. Closes with true
/// on OK and false on Cancel.
/// </summary>
public class SelectLicenseSourcesDialog : Window
{
    public SelectLicenseSourcesDialog()
    {
        Title = "Select License Sources";
        Width = 460;
        Height = 220;
        CanResize = false;
        WindowStartupLocation = WindowStartupLocation.CenterOwner;

        var sources = new TextBox { AcceptsReturn = true, TextWrapping = Avalonia.Media.TextWrapping.Wrap, Height = 90 };
        sources.Bind(TextBox.TextProperty, new Binding(nameof(SelectLicenseSourcesViewModel.Sources)) { Mode = BindingMode.TwoWay });
        var ok = new Button { Content = "OK", Width = 80, IsDefault = true };
        var cancel = new Button { Content = "Cancel", Width = 80, IsCancel = true };
        ok.Click += (_, _) => Close(true);
        cancel.Click += (_, _) => Close(false);

        Content = new StackPanel
        {
            Margin = new Avalonia.Thickness(12),
            Spacing = 8,
            Children =
            {
                new TextBlock { Text = "License files and/or port@host entries:" },
                sources,
                new StackPanel
                {
                    Orientation = Orientation.Horizontal,
                    HorizontalAlignment = HorizontalAlignment.Right,
                    Spacing = 8,
                    Children = { ok, cancel },
                },
            },
        };
    }
}
