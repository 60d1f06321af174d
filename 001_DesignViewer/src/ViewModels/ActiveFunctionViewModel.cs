using EVRALIX.Project.Design;

namespace DesignViewer.ViewModels
{
    /// <summary>Represents a function row in the active functions DataGrid.</summary>
    public class ActiveFunctionViewModel
    {
        public Function Function { get; }

        /// <summary>
        /// Reads through to the function on each access. This plain class raises no change
        /// notifications.
        /// </summary>
        public string Name => Function.Name;

        public string IconPath { get; } = "avares://DesignViewer/SvgImages/Function.svg";

        public ActiveFunctionViewModel(Function function)
        {
            Function = function;
        }
    }
}
