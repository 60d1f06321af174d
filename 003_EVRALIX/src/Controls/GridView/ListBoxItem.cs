namespace EVRALIX.Controls.GridView;

/// <summary>
/// ListBoxItem
/// </summary>
public class ListBoxItem
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ListBoxItem"/> class.
    /// </summary>
    /// <param name="item">The item.</param>
    /// <param name="text">The text.</param>
    public ListBoxItem(object item, string text)
    {
        // Text is what a list shows, since ToString returns it; Item carries the object the entry
        // stands for.
        Text = text;
        Item = item;
    }

    /// <summary>
    /// The item text
    /// </summary>
    /// <returns></returns>
    public string Text { get; set; }

    /// <summary>
    /// The Item
    /// </summary>
    public object Item { get; set; }


    /// <inheritdoc />
    public override string ToString()
    {
        // Returns null when Text is null, so a list may show an empty entry.
        return Text;
    }
}
