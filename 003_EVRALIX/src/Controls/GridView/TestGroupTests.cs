namespace EVRALIX.Controls.GridView
{
    /// <summary>
    /// TestGroupTests
    /// </summary>
    public class TestGroupTests
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TestGroupTests"/> class.
        /// </summary>
        /// <param name="testGroup">The test group.</param>
        public TestGroupTests(Project.Tests.TestGroup testGroup)
        {
            // Tests starts empty and the reference cannot be replaced, so callers fill the same
            // collection.
            this.TestGroup = testGroup;
            this.Tests = new Project.Tests.TestCollection();
        }

        /// <summary>
        /// The test group
        /// </summary>
        public Project.Tests.TestGroup TestGroup { get; private set; }

        /// <summary>
        /// The tests
        /// </summary>
        public Project.Tests.TestCollection Tests { get; private set; }
    }
}
