using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using Avalonia.Media;
using DesignViewer.ViewModels;
using SkiaSharp;
using System;

namespace DesignViewer
{
    public partial class PrintPreviewDialog : Window
    {
        public PrintPreviewDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Exposes the image in the zero-size transparent canvas, which shows PreviewImage without
        /// the zoom-bound Width and Height.
        /// </summary>
        public Image PrintVisualControl => PrintVisual;

        protected override void OnOpened(EventArgs e)
        {
            base.OnOpened(e);

            // Watch the ScrollViewer Bounds so the fit zoom is always up-to-date
            PreviewScroller.PropertyChanged += OnScrollerPropertyChanged;
            // Sends the current size right away instead of waiting for the next Bounds change.
            UpdateViewport();

            // Wire the PrintVisual control to the ViewModel as soon as it exists
            if (DataContext is PrintPreviewDialogViewModel vm)
                vm.SetPrintVisual(PrintVisual);
        }

        // ScrollViewer.Bounds changes whenever the window is resized
        private void OnScrollerPropertyChanged(object? sender, Avalonia.AvaloniaPropertyChangedEventArgs e)
        {
            if (e.Property == Avalonia.Visual.BoundsProperty)
                UpdateViewport();
        }

        protected override void OnSizeChanged(SizeChangedEventArgs e)
        {
            base.OnSizeChanged(e);
            UpdateViewport();
        }

        private void UpdateViewport()
        {
            // Sizes reported before the DataContext is a PrintPreviewDialogViewModel are dropped.
            if (DataContext is PrintPreviewDialogViewModel vm)
                vm.UpdateViewport(PreviewScroller.Bounds.Width, PreviewScroller.Bounds.Height);
        }
    }
}
