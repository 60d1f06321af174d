namespace DesignViewer.ViewModels;

/// <summary>One printer in the print dialog's list.</summary>
public class PrinterItem
{
    public string Name { get; }

    public PrinterItem(string name) => Name = name;

    public override string ToString() => Name;
}
