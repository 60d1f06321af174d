using Dock.Model.Mvvm.Controls;

namespace DesignViewer.ViewModels;

/// <summary>
/// The "Home" workspace of the dock layout: a root dock holding the main layout with the document
/// dock and, on demand, the properties tool dock.
/// </summary>
public class HomeViewModel : RootDock
{
}
