/*
 * Asks the user to confirm overwriting an existing file with an OK/Cancel message box, centred on
 * screen and shown as a dialog over the main window; the synchronous wrapper blocks on the
 * asynchronous call until the user answers.
 */
using Avalonia.Controls;

using DesignViewer.ViewModels;

using MsBox.Avalonia;
using MsBox.Avalonia.Enums;

using System.Threading.Tasks;

namespace DesignViewer.Commenting;

internal static class Prompts
{
    public static bool OverwritePrompt(string fileType, string filename)
    {
        return OverwritePromptAsync(fileType, filename).GetAwaiter().GetResult();
    }
    public static async Task<bool> OverwritePromptAsync(string fileType, string filename)
    {
        string msg = $"Select OK to overwrite existing {fileType} file \"{filename}\".";
        var box = MessageBoxManager.GetMessageBoxStandard($"{fileType} Overwrite Confirmation", msg, ButtonEnum.OkCancel, Icon.Question, null, WindowStartupLocation.CenterScreen);

        Window? currWindow = MainWindowViewModel.GetMainWindow();

        // With no main window the box is never shown and the overwrite counts as confirmed.
        return currWindow == null || await box.ShowWindowDialogAsync(currWindow) == ButtonResult.Ok;
    }
}
