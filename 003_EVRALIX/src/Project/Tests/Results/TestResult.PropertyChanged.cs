/*
 * Publishes property-change events and maps the current result to an outcome of the procedure.
 */
using EVRALIX.Project.Diagnostics;
using EVRALIX.Project.Tests;
using EVRALIX.Xml;
using EVRALIX.Serialization;
using EVRALIX.Utility;
using EVRALIX.Events;
using EVRALIX.Project.Types;



namespace EVRALIX.Project.Tests.Results
{
	public partial class TestResult
	{
		public event PropertyChangedHandler PropertyChanged;

		protected void OnPropertyChanged(PropertyChangedArgs e)
		{
			// Does nothing when no handler is subscribed.
			PropertyChanged?.Invoke(this, e);
		}

		#region Outcome Support
		/// <summary>
		/// Null unless Test, its Procedure and Outcomes exist and HasOutcomes is true; Pass gives
		/// the pass outcome, Fail looks up FailOutcomeID, and any other Result gives null.
		/// </summary>
		public TestOutcome Outcome => Test?.Procedure != null && Test.Procedure.Outcomes != null && Test.Procedure.Outcomes.HasOutcomes ?
			 Result switch
			 {
				 EVRALIX.Project.Tests.Results.Result.Pass => Test.Procedure.Outcomes.GetPassOutcome(),
				 EVRALIX.Project.Tests.Results.Result.Fail => Test.Procedure.Outcomes.GetFailOutcome(FailOutcomeID),
				 _ => null,
			 } : null;
		#endregion
	}
}
