using System;
using System.Globalization;
using Avalonia.Data.Converters;
using EVRALIX.Controls.GridView;

namespace DesignViewer.Converters
{
    public class GridContentsTypeIconConverter : IValueConverter
    {
        public static readonly GridContentsTypeIconConverter Instance = new();

        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            if (value is not GridContentsType gridContentsType)
                return null;

            // Several kinds share one file, e.g. TestGroup2 and SubDesignInterface both use
            // FaultGroup.svg. A kind added to the enum falls to null until it is listed here.
            string? iconName = gridContentsType switch
            {
                GridContentsType.Component => "Component16.svg",
                GridContentsType.Port => "ports.svg",
                GridContentsType.FunctionalEquivalence => "Function.svg",
                GridContentsType.FailureMode => "FailureMode.svg",
                GridContentsType.Net => "net.svg",
                GridContentsType.TestFolder => "test-folder-closed.svg",
                GridContentsType.Test or GridContentsType.TestGroup => "Test16.svg",
                GridContentsType.FaultGroup => "FaultGroup.svg",
                GridContentsType.TestGroup2 => "FaultGroup.svg",
                GridContentsType.ImagesFolder => "images.svg",
                GridContentsType.Image => "image.svg",
                GridContentsType.OverlayFolder => "Overlay.svg",
                GridContentsType.LayoutFolder => "layout.svg",
                GridContentsType.DocumentsFolder => "documents.svg",
                GridContentsType.TestResultsConfig => "TestResultsConfig.svg",
                GridContentsType.Report => "report.svg",
                GridContentsType.Application => "application.svg",
                GridContentsType.Converter => "data-converter.svg",
                GridContentsType.Comment => "comment.svg",
                GridContentsType.CommentFolder => "folder-comment.svg",
                GridContentsType.SubDesignInterface => "FaultGroup.svg",
                _ => null
            };

            if (!string.IsNullOrEmpty(iconName))
            {
                var uri = $"avares://DesignViewer/SvgImages/{iconName}";
                return uri;
            }

            return null;
        }

        /// <summary>
        /// One-way only; binding back from an icon always throws.
        /// </summary>
        public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
