using EVRALIX.Project.Tests.Results;
using MsBox.Avalonia;
using System;

namespace EVRALIX.Project.Tests.Results
{
    /// <summary>
    /// Allows empty calls for non implemented UI elements.  Just removes the UI call
    /// completely.  DO NOT ABUSE USE THIS CLASS
    /// </summary>
    public class INullableMultiResults : IMultiResults, IDisposable
    {
        /// <summary>
        /// Satisfies IMultiResults where no multi-result form exists, and shows nothing.
        /// </summary>
        public INullableMultiResults() { }
        public void ShowMultiResultForm(TestResultsCollection testResults, TestResults currentResults) {}

        public void Dispose()
        {
            // There is no finalizer or resource to release. This only meets the IDisposable
            // contract.
            GC.SuppressFinalize(this);
        }
    }
}
