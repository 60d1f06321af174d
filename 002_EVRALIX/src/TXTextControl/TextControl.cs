using Avalonia;
using EVRALIX.TXTextControl;
using SkiaSharp;
using System.Collections.Generic;
using System.IO.Compression;

namespace EVRALIX.TXTextControl;

/// <summary>
/// Represents TextControl.
/// </summary>
public class TextControl
{
    // Landscape.
    public bool Landscape { get; set; }

    // TableCollection.
    public TableCollection Tables { get; private set; }

    // Width.
    public int Width { get; set; }

    // Height.
    public int Height { get; set; }

    // Selection.
    public Selection Selection { get; set; } = new Selection();

    // Page margins.
    public PageMargins PageMargins { get; set; } = new PageMargins();

    // Page size.
    public PageSize PageSize { get; set; } = new PageSize();

    // Image collection.
    public List<Image> Images { get; private set; } = new List<Image>();

    // Text fields.
    public TextFieldCollection TextFields { get; private set; } = new TextFieldCollection();

    // Number of pages.
    public int Pages { get; set; } = 1;

    public ViewMode ViewMode { get; set; } = ViewMode.Normal;

    // Creates a new instance of the TextControl class. 
    public TextControl()
    {
        // The collection is created with this control, so every table it creates refers back to
        // it.
        Tables = new TableCollection(this);
    }
}
