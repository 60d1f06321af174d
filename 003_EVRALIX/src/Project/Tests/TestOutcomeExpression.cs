using EVRALIX.Project.Types;

namespace EVRALIX.Project.Tests
{
	/// <summary>
	/// An expression containing a  <see cref="Types.TestOutcome"/> object as its left 
	/// side and a <see cref="ExpressionValue"/> object as its right side
	/// </summary>
	public class TestOutcomeExpression
	{
		/// <summary>
		/// The first of two parts that make up a test outcome expression
		/// </summary>
		public Types.TestOutcome Outcome { get; private set; }

		/// <summary>
		/// The second of two parts that make up a test outcome expression
		/// </summary>
		public ExpressionValue Expression { get; private set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="TestOutcomeExpression"/> class.
		/// </summary>
		/// <param name="outcome">The test outcome object</param>
		/// <param name="expressionValue">The expression value</param>
		public TestOutcomeExpression(TestOutcome outcome, ExpressionValue expressionValue)
		{
			// Both parts are set only here, making the pair immutable once created.
			Outcome = outcome;
			Expression = expressionValue;
		}
	}
}
