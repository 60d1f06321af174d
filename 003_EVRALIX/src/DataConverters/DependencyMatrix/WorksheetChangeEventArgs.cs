using System;

namespace EVRALIX.DataConverters.DependencyMatrix
{
    /// <summary>
    ///  Event arguments carrying the dependency matrix worksheet that changed.
    /// </summary>
    public class WorksheetChangeEventArgs : EventArgs
    {
        /// <summary>
        /// The worksheet is stored as given. The setter is private, so the value cannot be replaced
        /// after construction.
        /// </summary>
        public WorksheetChangeEventArgs(DependencyMatrixWorksheet worksheet)
        {
            Worksheet = worksheet;
        }

        public DependencyMatrixWorksheet Worksheet { get; private set; }
    }
}
