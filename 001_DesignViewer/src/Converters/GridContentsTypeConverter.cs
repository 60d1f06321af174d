using System;
using System.Globalization;
using Avalonia.Data.Converters;
using EVRALIX.Controls.GridView;

namespace DesignViewer.Converters
{
    /// <summary>
    /// Shows a grid contents type by its display name; any other value is shown as its text.
    /// </summary>
    public class GridContentsTypeConverter : IValueConverter
    {
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
            => value is GridContentsType gridContentsType ? gridContentsType.ToDisplayString() : value?.ToString();

        /// <summary>One-way only.</summary>
        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }
}
