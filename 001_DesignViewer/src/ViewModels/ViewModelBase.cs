using CommunityToolkit.Mvvm.ComponentModel;

namespace DesignViewer.ViewModels;

/// <summary>
/// Base of the view models: property change notification through the MVVM toolkit.
/// </summary>
public abstract class ViewModelBase : ObservableObject
{
}
