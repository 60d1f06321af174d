/*
 * Turns a design document's color labels into legend rows grouped by category, and picks which
 * legend tabs to show for the document's view mode. SetData clears the five row collections and
 * reads the ColorLabels of the loaded design. It fills the object, IO and net rows only with
 * labels at the current hierarchy level, fills the status and test rows with every label, and then
 * calls UpdateTabVisibility. Each row converts its SkiaSharp color to an Avalonia color and brush,
 * and derives a swatch height from its label type. ColorItem separately supplies a fixed named
 * palette, built mostly from EVRALIX.Draw colors.
 */
using Avalonia.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using EVRALIX.Draw;
using EVRALIX.Project;
using EVRALIX.Project.Design;
using EVRALIX.Project.Types;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace DesignViewer.ViewModels;

/// <summary>
/// A named color for the "Lesser Express colors" palette.
/// </summary>
public sealed class ColorItem
{
    public string Name { get; }
    public Color Color { get; }
    public SolidColorBrush Brush { get; }

    public ColorItem(string name, Color color)
    {
        Name = name;
        Color = color;
        // The brush is made once here, and Color has no setter, so Brush always paints the color
        // it was created with.
        Brush = new SolidColorBrush(color);
    }

    /// <summary>
    /// Converts a EVRALIX.Draw.Colors value through ToColor, so palette entries match the colors
    /// EVRALIX.Draw defines.
    /// </summary>
    public ColorItem(string name, EVRALIX.Draw.Colors evralixColor)
        : this(name, evralixColor.ToColor())
    {
    }

    /// <summary>
    /// The standard Lesser Express color palette, ordered by display name. "Silver" is provided
    /// as a raw color.
    /// </summary>
    public static IReadOnlyList<ColorItem> LesserExpressColors { get; } = new[]
    {
        new ColorItem("Black", EVRALIX.Draw.Colors.Black),
        new ColorItem("Blue", EVRALIX.Draw.Colors.Blue),
        new ColorItem("Brown", EVRALIX.Draw.Colors.Brown),
        new ColorItem("Chartreuse", EVRALIX.Draw.Colors.Chartreuse),
        new ColorItem("Cyan", EVRALIX.Draw.Colors.Cyan),
        new ColorItem("Dark Brown", EVRALIX.Draw.Colors.DarkBrown),
        new ColorItem("Dark Green", EVRALIX.Draw.Colors.DarkGreen),
        new ColorItem("Dark Orange", EVRALIX.Draw.Colors.DarkOrange),
        new ColorItem("Fuchsia", EVRALIX.Draw.Colors.Fuchsia),
        new ColorItem("Green", EVRALIX.Draw.Colors.Green),
        new ColorItem("Grey", EVRALIX.Draw.Colors.Grey),
        new ColorItem("Lavender", EVRALIX.Draw.Colors.Lavender),
        new ColorItem("Light Blue", EVRALIX.Draw.Colors.LightBlue),
        new ColorItem("Light Green", EVRALIX.Draw.Colors.LightGreen),
        new ColorItem("Light Red", EVRALIX.Draw.Colors.LightRed),
        new ColorItem("Magenta", EVRALIX.Draw.Colors.Magenta),
        new ColorItem("Orange", EVRALIX.Draw.Colors.Orange),
        new ColorItem("Pale Blue", EVRALIX.Draw.Colors.PaleBlue),
        new ColorItem("Pale Green", EVRALIX.Draw.Colors.PaleGreen),
        new ColorItem("Pale Red", EVRALIX.Draw.Colors.PaleRed),
        new ColorItem("Pink", EVRALIX.Draw.Colors.Pink),
        new ColorItem("Purple", EVRALIX.Draw.Colors.Purple),
        new ColorItem("Red", EVRALIX.Draw.Colors.Red),
        new ColorItem("Sea Green", EVRALIX.Draw.Colors.SeaGreen),
        new ColorItem("Silver", new Color(255, 99, 97, 99)),
        new ColorItem("Sky Blue", EVRALIX.Draw.Colors.SkyBlue),
        new ColorItem("Tan", EVRALIX.Draw.Colors.Tan),
        new ColorItem("Teal", EVRALIX.Draw.Colors.Teal),
        new ColorItem("White", EVRALIX.Draw.Colors.White),
        new ColorItem("Yellow", EVRALIX.Draw.Colors.Yellow),
    };
}

/// <summary>
/// Builds the items shown in the ColorLegend.
/// </summary>
public partial class ColorLegendViewModel : ObservableObject
{
    /// <summary>
    /// These collections are get-only and SetData clears and refills them in place, so a view bound
    /// to them keeps the same instances across documents.
    /// </summary>
    public ObservableCollection<ColorLegendItemViewModel> StatusItems { get; } = new();
    public ObservableCollection<ColorLegendItemViewModel> ObjectItems { get; } = new();
    public ObservableCollection<ColorLegendItemViewModel> IoItems { get; } = new();
    public ObservableCollection<ColorLegendItemViewModel> NetItems { get; } = new();
    public ObservableCollection<ColorLegendItemViewModel> TestItems { get; } = new();

    /// <summary>
    /// The toolkit generates public properties such as StatusTabVisible, with change notification,
    /// from these fields; UpdateTabVisibility sets them and then reads them back.
    /// </summary>
    [ObservableProperty] private bool _statusTabVisible;
    [ObservableProperty] private bool _objectsTabVisible;
    [ObservableProperty] private bool _ioTabVisible;
    [ObservableProperty] private bool _netsTabVisible;
    [ObservableProperty] private bool _testsTabVisible;
    /// <summary>
    /// This is an index into the tab order Status, Objects, IO, Nets, Tests, and
    /// UpdateTabVisibility sets it to the first visible tab.
    /// </summary>
    [ObservableProperty] private int _selectedTabIndex;

    /// <summary>
    /// Rebuilds the legend items from a design document's color labels, and makes the tabs
    /// appropriate to its current view mode visible.
    /// </summary>
    public void SetData(DesignDocumentViewModel document)
    {
        // Clearing comes before the null check, so a document with no Design ends with empty
        // lists. That early return also skips UpdateTabVisibility, so tab visibility and selection
        // stay as they were.
        StatusItems.Clear();
        ObjectItems.Clear();
        IoItems.Clear();
        NetItems.Clear();
        TestItems.Clear();

        ProjectData? projectData = document.Design;
        if (projectData is null)
            return;

        EVRALIX.Project.Design.ColorLabels colorLabels = projectData.ColorLabels;
        // When the document has no HierData, the filter uses hierarchy ID 1000, and object, IO and
        // net labels whose HierID differs from that value are left out.
        int currentHierId = document.HierData?.ParentID ?? 1000;

        SetupObjectColors(colorLabels.Object_Labels, currentHierId, ObjectItems);
        SetupObjectColors(colorLabels.IO_Labels, currentHierId, IoItems);
        SetupNetColors(colorLabels.Net_Labels, currentHierId, NetItems);
        // Diagnostic labels fill the Status tab and test coverage labels fill the Tests tab.
        SetupStatusColors(colorLabels.Diagnostic_Labels, StatusItems);
        SetupStatusColors(colorLabels.TestCoverage_Labels, TestItems);

        // This runs only after every list is refilled, and only when a design is present.
        UpdateTabVisibility(document.ViewMode);
    }

    /// <summary>
    /// Shows only the tabs relevant to the document's view mode, and selects the first visible one.
    /// </summary>
    public void UpdateTabVisibility(DesignViewMode viewMode)
    {
        // A view mode other than the three handled cases changes no flag, so the loop below then
        // selects from whatever visibility was set before.
        switch (viewMode)
        {
            case DesignViewMode.DesignView:
                StatusTabVisible = false;
                ObjectsTabVisible = true;
                IoTabVisible = true;
                NetsTabVisible = true;
                TestsTabVisible = false;
                break;
            case DesignViewMode.DiagnosticView:
                StatusTabVisible = true;
                ObjectsTabVisible = false;
                IoTabVisible = false;
                NetsTabVisible = false;
                TestsTabVisible = false;
                break;
            case DesignViewMode.TestView:
                StatusTabVisible = false;
                ObjectsTabVisible = false;
                IoTabVisible = false;
                NetsTabVisible = false;
                TestsTabVisible = true;
                break;
        }

        // The array order must match the tab order, because its index becomes SelectedTabIndex.
        // For example, in DesignView Status is hidden and Objects is shown, so the loop stops at i
        // = 1. If no flag is true, SelectedTabIndex keeps its previous value.
        bool[] visibilities = [StatusTabVisible, ObjectsTabVisible, IoTabVisible, NetsTabVisible, TestsTabVisible];
        for (int i = 0; i < visibilities.Length; i++)
        {
            if (visibilities[i])
            {
                SelectedTabIndex = i;
                return;
            }
        }
    }

    /// <summary>
    /// Only labels whose HierID equals hierID are kept, in the collection's order; SetupNetColors
    /// does the same work.
    /// </summary>
    private static void SetupObjectColors(ColorLabelCollection labels, int hierID,
        ObservableCollection<ColorLegendItemViewModel> items)
    {
        foreach (var label in labels)
        {
            if (label.HierID == hierID)
                items.Add(new ColorLegendItemViewModel(label.Label, label.Color, label.LabelType));
        }
    }

    private static void SetupNetColors(ColorLabelCollection labels, int hierID,
        ObservableCollection<ColorLegendItemViewModel> items)
    {
        foreach (var label in labels)
        {
            if (label.HierID == hierID)
                items.Add(new ColorLegendItemViewModel(label.Label, label.Color, label.LabelType));
        }
    }

    private static void SetupStatusColors(ColorLabelCollection labels,
        ObservableCollection<ColorLegendItemViewModel> items)
    {
        foreach (var label in labels)
        {
            // Status/Test item labels are not filtered by HierID.
            items.Add(new ColorLegendItemViewModel(label.Label, label.Color, label.LabelType));
        }
    }
}

/// <summary>
/// A single row in the ColorLegend: a labeled color swatch.
/// </summary>
public class ColorLegendItemViewModel
{
    public string Label { get; }
    public Color SwatchColor { get; }
    public SolidColorBrush SwatchBrush { get; }
    public ColorLabelType LabelType { get; }

    /// <summary>
    /// Net labels get a shorter swatch than other labels.
    /// </summary>
    public double SwatchHeight { get; }

    public ColorLegendItemViewModel(string label, SkiaSharp.SKColor color, ColorLabelType labelType)
    {
        Label = label;
        LabelType = labelType;
        // SKColor holds its channels as separate bytes, and they are copied in ARGB order, so
        // alpha carries over unchanged.
        SwatchColor = Color.FromArgb(color.Alpha, color.Red, color.Green, color.Blue);
        SwatchBrush = new SolidColorBrush(SwatchColor);
        // Wire labels get 2, Pipe labels get 6, and every other label type gets 16.
        SwatchHeight = labelType switch
        {
            ColorLabelType.Wire => 2,
            ColorLabelType.Pipe => 6,
            _ => 16,
        };
    }
}
