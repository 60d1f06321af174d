/*
 * Declares the linked test for TestResult.
 */
using EVRALIX.Serialization;
using EVRALIX.Xml;
using EVRALIX.Project.Tests;
using EVRALIX.Project.Diagnostics;
using EVRALIX.Utility;
using EVRALIX.Project.Types;

namespace EVRALIX.Project.Tests.Results
{
	public partial class TestResult
	{
		#region Private Data Members

		/// <summary>
		/// Read and written through the Test property, whose setter also sets Test_Int_ID, or -1
		/// when null.
		/// </summary>
		private Test _test = null;

		#endregion
	}
}
