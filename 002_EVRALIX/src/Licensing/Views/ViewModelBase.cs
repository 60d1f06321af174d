using CommunityToolkit.Mvvm.ComponentModel;

namespace EVRALIX.Licensing.Views;

/// <summary>
/// Base of the licensing view models: property change notification for the [ObservableProperty]
/// fields of the derived classes.
/// </summary>
public abstract class ViewModelBase : ObservableObject
{
}
