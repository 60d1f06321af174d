using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Platform.Storage;

namespace EVRALIX.Project
{
    /// <summary>
    /// The editor named by the [Editor] attribute of file name settings (ProjectDatabase): a text box
    /// holding the file name and a button that picks a file through the window's storage provider.
    /// </summary>
    public class FileNameEditor : DockPanel
    {
        public static readonly StyledProperty<string> FileNameProperty =
            AvaloniaProperty.Register<FileNameEditor, string>(nameof(FileName), string.Empty, defaultBindingMode: Avalonia.Data.BindingMode.TwoWay);

        private readonly TextBox _text = new TextBox();

        public FileNameEditor()
        {
            Button browse = new Button { Content = "...", VerticalAlignment = VerticalAlignment.Stretch };
            DockPanel.SetDock(browse, Dock.Right);
            Children.Add(browse);
            Children.Add(_text);
            _text.Bind(TextBox.TextProperty, this.GetObservable(FileNameProperty));
            _text.TextChanged += (_, _) => FileName = _text.Text ?? string.Empty;
            browse.Click += async (_, _) =>
            {
                IStorageProvider storage = TopLevel.GetTopLevel(this)?.StorageProvider;
                if (storage == null)
                    return;
                var files = await storage.OpenFilePickerAsync(new FilePickerOpenOptions { AllowMultiple = false });
                string path = files.FirstOrDefault()?.TryGetLocalPath();
                if (!string.IsNullOrEmpty(path))
                    FileName = path;
            };
        }

        public string FileName
        {
            get => GetValue(FileNameProperty);
            set => SetValue(FileNameProperty, value);
        }
    }
}
