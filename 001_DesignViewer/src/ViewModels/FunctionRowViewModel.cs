using EVRALIX.Project.Design;

namespace DesignViewer.ViewModels;

/// <summary>One function row of the output function details grid.</summary>
public class FunctionRowViewModel
{
    public Function Function { get; }

    public FunctionRowViewModel(Function function) => Function = function;

    public string InstanceName => Function.Name;
}
