namespace EVRALIX.Licensing.Views;

/// <summary>
/// The licence sources being edited: licence file paths and/or port@host entries, as FlexNet
/// takes them. Starts from the stored sources; the caller stores Sources when the dialog is
/// confirmed.
/// </summary>
public class SelectLicenseSourcesViewModel : ViewModelBase
{
    private string _sources;

    public SelectLicenseSourcesViewModel(string sources) => _sources = sources ?? string.Empty;

    public string Sources
    {
        get => _sources;
        set => SetProperty(ref _sources, value ?? string.Empty);
    }
}
