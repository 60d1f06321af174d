/*
 * Holds one test attribute's name and value as observable strings that start empty.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace DesignViewer.ViewModels
{
    public partial class AttributeTestViewModel : ViewModelBase
    {
        [ObservableProperty]
        private string name = string.Empty;

        [ObservableProperty]
        private string value = string.Empty;

    }
}
