/*
 * Represents one node in a tree of functions and ports, with bindable name, icon, check,
 * visibility and selection state, plus child nodes in Children. The text colour in Foreground
 * comes from three inputs: whether the node is a port, whether it is selected, and its redline
 * state. Ports show black, or red when redlined, and other nodes always show magenta. Any selected
 * node shows white. NormalText remembers a port's unselected colour, so deselecting it brings back
 * red or black.
 */
using Avalonia.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using EVRALIX.Project.Design;
using System.Collections.ObjectModel;

namespace DesignViewer.ViewModels
{
    public class AffectedFunctionNodeViewModel : ObservableObject
    {
        private static readonly IBrush MagentaBrush = new SolidColorBrush(Color.FromRgb(168, 0, 168));
        private static readonly IBrush BlackBrush = Brushes.Black;
        private static readonly IBrush RedlineBrush = Brushes.Red;

        public Function? Function { get; set; }
        public Port? Port { get; set; }

        private bool _isPort;
        public bool IsPort
        {
            get => _isPort;
            set
            {
                // Foreground is reset here without looking at the selection, so a selected node
                // shows the port colour until IsSelected is assigned again.
                SetProperty(ref _isPort, value);
                if (_isPort)
                {
                    NormalText = BlackBrush;
                    Foreground = BlackBrush;
                }
                else
                {
                    NormalText = MagentaBrush;
                    Foreground = MagentaBrush;
                }
            }
        }

        private string _name = string.Empty;
        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        private string? _iconPath;
        public string? IconPath
        {
            get => _iconPath;
            set => SetProperty(ref _iconPath, value);
        }

        private bool _isChecked;
        public bool IsChecked
        {
            get => _isChecked;
            set => SetProperty(ref _isChecked, value);
        }

        private bool _isVisible = true;
        public bool IsVisible
        {
            get => _isVisible;
            set => SetProperty(ref _isVisible, value);
        }

        /// <summary>
        /// Holds the unselected colour. On deselection only ports read it, since non-ports always
        /// fall back to magenta.
        /// </summary>
        private IBrush NormalText { get; set; } = BlackBrush;

        private IBrush _foreground = BlackBrush;
        public IBrush Foreground
        {
            get => _foreground;
            set => SetProperty(ref _foreground, value);
        }

        private bool _isSelected = true;
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                SetProperty(ref _isSelected, value);

                // This is recomputed even when SetProperty finds the value unchanged.
                Foreground = _isSelected ? Brushes.White : (_isPort ? NormalText : MagentaBrush);
            }
        }

        public ObservableCollection<AffectedFunctionNodeViewModel> Children { get; } = new();

        /// <summary>
        /// Only ports change colour. For example, a selected, redlined port gets a red NormalText
        /// and a white Foreground, then turns red once IsSelected becomes false.
        /// </summary>
        public void SetRedlineState(bool isRedlined)
        {
            if (isRedlined)
            {
                NormalText = _isPort ? RedlineBrush : MagentaBrush;
                Foreground = _isSelected ? Brushes.White : (_isPort ? RedlineBrush : MagentaBrush);
            }
            else
            {
                NormalText = _isPort ? BlackBrush : MagentaBrush;
                Foreground = _isSelected ? Brushes.White : (_isPort ? BlackBrush : MagentaBrush);
            }
        }
    }
}
