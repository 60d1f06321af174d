using Avalonia.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DesignViewer.Commenting;
using EVRALIX.Project.Tests;

namespace DesignViewer.ViewModels;

/// <summary>
/// Details tab for one selected test: name, description and prompt, each editable as a redline,
/// and the test type with its tree icon.
/// </summary>
public partial class TestDetailsTabViewModel : RedlineTabViewModel
{
    private Test? _test;

    [ObservableProperty] private string _name = string.Empty;
    [ObservableProperty] private IBrush _nameForeground = OriginalBrush;
    [ObservableProperty] private bool _nameHasRedline;
    [ObservableProperty] private string _description = string.Empty;
    [ObservableProperty] private IBrush _descriptionForeground = OriginalBrush;
    [ObservableProperty] private bool _descriptionHasRedline;
    [ObservableProperty] private string _prompt = string.Empty;
    [ObservableProperty] private IBrush _promptForeground = OriginalBrush;
    [ObservableProperty] private bool _promptHasRedline;
    [ObservableProperty] private string _testType = string.Empty;
    [ObservableProperty] private string _testTypeIcon = string.Empty;

    /// <summary>
    /// Null while no test is set. Otherwise the comment entity is the test's ID, with its name
    /// alongside.
    /// </summary>
    protected override (eXpressCommentEntityType Type, int ID, string Name)? Entity
        => _test is null ? null : (eXpressCommentEntityType.Test, _test.ID, _test.Name);

    public void SetTest(Test? test)
    {
        // Stored before the fields load, so Entity already refers to the new test while LoadField
        // runs.
        _test = test;
        // Empty when there is no test or the test has no procedure.
        TestType = test?.Procedure?.TestType.ToString() ?? string.Empty;
        // The icon is the one the design tree shows for the test.
        TestTypeIcon = test is null ? string.Empty : new DesignViewerTreeNode(null, test.Name, test).IconPath;

        // Each assignment below runs its On*Changed hook. Loading stays true across all three and
        // is cleared only after the last.
        Loading = true;
        Name = LoadField("Name", test?.Name, v => NameForeground = v, v => NameHasRedline = v);
        Description = LoadField("Description", test?.Description, v => DescriptionForeground = v, v => DescriptionHasRedline = v);
        Prompt = LoadField("Prompt", test?.Prompt, v => PromptForeground = v, v => PromptHasRedline = v);
        Loading = false;
    }

    /// <summary>
    /// Runs on every change, including the load assignments in SetTest. With no test, the original
    /// value passed is null.
    /// </summary>
    partial void OnNameChanged(string value) => FieldEdited("Name", string.Empty, _test?.Name, value, v => NameForeground = v, v => NameHasRedline = v);
    partial void OnDescriptionChanged(string value) => FieldEdited("Description", string.Empty, _test?.Description, value, v => DescriptionForeground = v, v => DescriptionHasRedline = v);
    partial void OnPromptChanged(string value) => FieldEdited("Prompt", string.Empty, _test?.Prompt, value, v => PromptForeground = v, v => PromptHasRedline = v);

    /// <summary>
    /// The setter goes through Name, so a revert that changes the text also runs OnNameChanged.
    /// </summary>
    [RelayCommand] private void RevertName() => RevertField("Name", string.Empty, _test?.Name, v => Name = v, v => NameForeground = v, v => NameHasRedline = v);
    [RelayCommand] private void RevertDescription() => RevertField("Description", string.Empty, _test?.Description, v => Description = v, v => DescriptionForeground = v, v => DescriptionHasRedline = v);
    [RelayCommand] private void RevertPrompt() => RevertField("Prompt", string.Empty, _test?.Prompt, v => Prompt = v, v => PromptForeground = v, v => PromptHasRedline = v);
}
