/*
 * Shared static values for TestResult.
 */
using EVRALIX.Project.Diagnostics;

namespace EVRALIX.Project.Tests.Results
{
	public partial class TestResult
	{
		/// <summary>
		/// Written first by Write, read back by Read.
		/// </summary>
		static readonly short FILEVER = 100;


		public static readonly TestResult Empty = new TestResult();
	}
}
