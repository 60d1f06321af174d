using SkiaSharp;

namespace EVRALIX.Controls.GridView;

/// <summary>
/// ValueColor
/// </summary>
public class ValueColor
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ValueColor"/> class.
    /// </summary>
    /// <param name="color">The color.</param>
    /// <param name="value">The value.</param>
    public ValueColor(SKColor color, object value)
    {
        // Both members are fixed after construction, so a pairing of colour and value never
        // changes.
        Color = color;
        Value = value;
    }

    /// <summary>
    /// Gets the color.
    /// </summary>
    /// <value>The color.</value>
    public SKColor Color { get; private set; }

    /// <summary>
    /// Gets the value.
    /// </summary>
    /// <value>The value.</value>
    public object Value { get; private set; }
}
