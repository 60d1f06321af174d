/*
 * Shows one failure mode as a row with a name and a percentage, and each of the two can be marked
 * as redlined on its own. Every redline flag is paired with a brush: red when flagged, blue
 * otherwise. Both methods below keep each flag and its brush in step.
 */
using Avalonia.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using EVRALIX.Project.Design;

namespace DesignViewer.ViewModels
{
    /// <summary>
    /// Name and Percentage are stored separately and are not read from the wrapped FailureMode
    /// here, so the caller fills them.
    /// </summary>
    public class FailureModeRowViewModel(FailureMode failureMode) : ObservableObject
    {
        private static readonly IBrush BlueBrush = new SolidColorBrush(Color.FromRgb(0, 0, 168));
        private static readonly IBrush RedlineBrush = Brushes.Red;

        public FailureMode FailureMode { get; } = failureMode;

        private string _name = string.Empty;
        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        private double _percentage;
        public double Percentage
        {
            get => _percentage;
            set => SetProperty(ref _percentage, value);
        }

        private IBrush _nameForeground = BlueBrush;
        public IBrush NameForeground
        {
            get => _nameForeground;
            set => SetProperty(ref _nameForeground, value);
        }

        private IBrush _percentageForeground = BlueBrush;
        public IBrush PercentageForeground
        {
            get => _percentageForeground;
            set => SetProperty(ref _percentageForeground, value);
        }

        private bool _nameHasRedline;
        public bool NameHasRedline
        {
            get => _nameHasRedline;
            set => SetProperty(ref _nameHasRedline, value);
        }

        private bool _percentageHasRedline;
        public bool PercentageHasRedline
        {
            get => _percentageHasRedline;
            set => SetProperty(ref _percentageHasRedline, value);
        }

        private bool _isVisible = true;
        public bool IsVisible
        {
            get => _isVisible;
            set => SetProperty(ref _isVisible, value);
        }

        /// <summary>
        /// The two fields are independent. For example, (true, false) gives a red name and a blue
        /// percentage.
        /// </summary>
        public void SetRedlineState(bool nameRedlined, bool pctgRedlined)
        {
            NameHasRedline = nameRedlined;
            NameForeground = nameRedlined ? RedlineBrush : BlueBrush;

            PercentageHasRedline = pctgRedlined;
            PercentageForeground = pctgRedlined ? RedlineBrush : BlueBrush;
        }

        /// <summary>
        /// Gives the same result as SetRedlineState(false, false).
        /// </summary>
        public void ClearRedlineState()
        {
            NameHasRedline = false;
            NameForeground = BlueBrush;

            PercentageHasRedline = false;
            PercentageForeground = BlueBrush;
        }
    }
}
