/*
 * Maps a grid contents kind to the Avalonia resource URI of its SVG icon, for one-way bindings.
 * Convert picks a file name per enum value and prefixes the DesignViewer asset folder; null comes
 * back for anything it cannot map.
 */
using System;
using System.Globalization;
using Avalonia.Data.Converters;
using EVRALIX.Controls.GridView;

namespace DesignViewer.Converters
{
    public class GridContentsTypeIconConverter : IValueConverter
    {
        /// <summary>
        /// Holds no state, so bindings can share this one instance.
        /// </summary>
        public static readonly GridContentsTypeIconConverter Instance = new();

        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            // Null and values of any other type give null rather than throwing.
            if (value is not GridContentsType gridContentsType)
                return null;

            // Several kinds share a file: Tests and TestsDetails both use Test16.svg, and three
            // fault-group-like kinds use FaultGroup.svg. Enum values not listed fall to null.
            string? iconName = gridContentsType switch
            {
                GridContentsType.Objects => "Component16.svg",
                GridContentsType.Ports => "ports.svg",
                GridContentsType.Functions => "Function.svg",
                GridContentsType.FailureModes => "FailureMode.svg",
                GridContentsType.Nets => "net.svg",
                GridContentsType.TestGroups => "test-folder-closed.svg",
                GridContentsType.Tests or GridContentsType.TestsDetails => "Test16.svg",
                GridContentsType.RepairItemFaultGroups => "FaultGroup.svg",
                GridContentsType.RootFailureFaultGroups => "FaultGroup.svg",
                GridContentsType.ImagesFolder => "images.svg",
                GridContentsType.Image => "image.svg",
                GridContentsType.OverlayReferences => "Overlay.svg",
                GridContentsType.ViewPanelLayouts => "layout.svg",
                GridContentsType.DocumentReferences => "documents.svg",
                GridContentsType.TestResultReferences => "TestResultsConfig.svg",
                GridContentsType.ReportConfigurations => "report.svg",
                GridContentsType.Application => "application.svg",
                GridContentsType.DependencyMatrixConverters => "data-converter.svg",
                GridContentsType.Messages => "comment.svg",
                GridContentsType.MessageSets => "folder-comment.svg",
                GridContentsType.InfoDesigns => "FaultGroup.svg",
                _ => null
            };

            if (!string.IsNullOrEmpty(iconName))
            {
                return $"avares://DesignViewer/SvgImages/{iconName}";
            }

            return null;
        }

        public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            // Icons cannot be turned back into a grid contents kind.
            throw new NotSupportedException();
        }
    }
}
