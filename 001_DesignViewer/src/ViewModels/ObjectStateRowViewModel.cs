/*
 * Row view model for one ObjectState with a bindable name and redline flag. SetRedlineState keeps
 * the flag and the name colour in step: a redlined name turns red, otherwise it is black.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Avalonia.Media;
using EVRALIX.Project.Design;

namespace DesignViewer.ViewModels
{
    public class ObjectStateRowViewModel : ObservableObject
    {
        private static readonly IBrush DefaultBrush  = Brushes.Black;
        private static readonly IBrush RedlineBrush  = Brushes.Red;

        public ObjectState ObjectState { get; }

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }
        private string _name = string.Empty;

        public IBrush NameForeground
        {
            get => _nameForeground;
            set => SetProperty(ref _nameForeground, value);
        }
        private IBrush _nameForeground = DefaultBrush;

        public bool NameHasRedline
        {
            get => _nameHasRedline;
            set => SetProperty(ref _nameHasRedline, value);
        }
        private bool _nameHasRedline;

        /// <summary>
        /// The constructor only stores the state; Name starts empty until a caller sets it.
        /// </summary>
        public ObjectStateRowViewModel(ObjectState objectState)
        {
            ObjectState = objectState;
        }

        public void SetRedlineState(bool nameRedlined)
        {
            NameHasRedline  = nameRedlined;
            NameForeground  = nameRedlined ? RedlineBrush : DefaultBrush;
        }
    }
}
