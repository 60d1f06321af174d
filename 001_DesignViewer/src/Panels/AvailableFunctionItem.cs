using EVRALIX.Project.Design;

namespace DesignViewer.Panels;

/// <summary>
/// View model wrapper for a Function.
/// </summary>
public class AvailableFunctionItem
{
    /// <summary>
    /// Wraps a design function so a picker list can bind to its name.
    /// </summary>
    public Function Function { get; }
    public string Name => Function.Name;

    public AvailableFunctionItem(Function function) => Function = function;
}
