/*
 * Turns a name into a bullet brush. A null, non-string or blank value gets gray. Any other name
 * gets a color at saturation 0.6 and value 0.85, with its hue taken from ColorHelper.ComputeHue
 * for that name. The conversion is one-way, and ConvertBack throws. AffectedFunctionNode carries
 * only a name.
 */
using Avalonia.Data.Converters;
using System;
using System.Globalization;

namespace DesignViewer.Panels
{
    public class AffectedFunctionNode
    {
        public string? Name { get; set; }
    }

    // AvailableFunctionItem, repeated here with only a Name, is the one in AvailableFunctionItem.cs.

    public class BulletColorConverter : IValueConverter
    {
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            var name = value as string;
            if (string.IsNullOrWhiteSpace(name)) return Avalonia.Media.Brushes.Gray;

            var c = Avalonia.Media.HsvColor.ToRgb(DesignLibrary.ColorHelper.ComputeHue(name), 0.6, 0.85);
            return new Avalonia.Media.SolidColorBrush(c);
        }

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }
}
