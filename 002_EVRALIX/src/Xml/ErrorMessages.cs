/*
 * Routes error text either to a replaceable ErrorHandler delegate or, when none is set, to an
 * Avalonia error message box with a single OK button.
 */
using Avalonia.Threading;
using MsBox.Avalonia;
using MsBox.Avalonia.Enums;
using System;

namespace EVRALIX.Xml
{
    public class ErrorMessages
    {
        public static Action<string, string>? ErrorHandler { get; set; }

        private static void ShowError(string message, string title)
        {
            // A set ErrorHandler replaces the message box entirely. ShowAsync is not awaited, so
            // ShowError returns before the user closes the box.
            if (ErrorHandler != null) { ErrorHandler(message, title); return; }
            var box = MessageBoxManager.GetMessageBoxStandard(title, message, ButtonEnum.Ok, MsBox.Avalonia.Enums.Icon.Error);
            box.ShowAsync();
        }

        public static void ReadErrorMessage(Exception ex, Type t)
        {
            // The title names the type; for example, DrawMlWriter gives "Error - DrawMlWriter Read
            // Error".
            ShowError(ex.Message, "Error - " + t.Name + " Read Error");
        }

        public static void ErrorMessage(Exception ex, string MessageTitle)
        {
            ShowError(ex.Message, MessageTitle);
        }

        public static void ErrorMessage(string ErrorMessage, string MessageTitle)
        {
            ShowError(ErrorMessage, MessageTitle);
        }
    }
}
