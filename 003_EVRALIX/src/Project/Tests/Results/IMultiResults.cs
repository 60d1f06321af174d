using System;


namespace EVRALIX.Project.Tests.Results
{
    /// <summary>
    /// Disposable, so callers must dispose an instance after showing the form.
    /// </summary>
    public interface IMultiResults : IDisposable
    {

        /// <summary>
        /// Show the multi result test results form.
        /// </summary>
        void ShowMultiResultForm(TestResultsCollection testResults, TestResults currentResults);


    }
}
