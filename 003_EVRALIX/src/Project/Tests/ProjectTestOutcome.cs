using System;
using System.Linq;
using EVRALIX.Project.IDs;
using EVRALIX.Serialization;
/*
 * ProjectTestOutcome.cs 
 * 
 * Description:
 * This class is a custom serializer class that stores the Test and the passing status for each test for the analysis.
 * The class stores if a PreAnalsyis testselection passes or passes and the order in which the pre-analysis testing
 * was conducted.
*/
namespace EVRALIX.Project.Tests
{
    /// <summary>
    /// This class stores test outcome information and provides the read/write methods for serialization.  This 
    /// and several other classes are used to give the equation editor access to the preanalysis data. 
    /// </summary>
    public class ProjectTestOutcome : IID, IDSISerializer, IDSIEmbeddedSerializer
    {
        /// <summary>
        /// Constructor with self defining members
        /// </summary>
        /// <param name="test">The current test the outcome is being stored for.</param>
        /// <param name="sortOrder">The order in which the test was conducted.</param>
        public ProjectTestOutcome(Test test, int sortOrder)
        {
            // Make sure a TestIDtype is assigned so not to break linkages.
            Test = test;
            // A new outcome starts with IsPassing false and Added false.
            FailureOutcome = string.Empty;
            // The sort order records when the test was run; it is not kept unique here.
            SortOrder = sortOrder;
        }

        /// <summary>
        /// Flag to specify that the test outcome is passing or failing.  
        /// </summary>
        public bool IsPassing { get; set; }

        /// <summary>
        /// The TestID of the test this outcome relates to.
        /// </summary>
        public Test Test { get; set; }

        /// <summary>
        /// This is a method name, which can be used to check for failure
        /// outcome.
        /// </summary>
        public string FailureOutcome { get; set; }

        /// <summary>
        /// Added flag to track if the outcome has been added to the
        /// pre-analysis.
        /// </summary>
        public bool Added { get; set; }

        /// <summary>
        /// The sort order of the test.  This is a tracking variable, which
        /// tracks the order in which the test where conducted.  
        /// </summary>
        public int SortOrder { get; set; }

        /// <summary>
        /// Default constructor
        /// </summary>
        public ProjectTestOutcome() : this(new Tests.Test(), 0)
        {
        }

        #region Interfaces
        #region IID Members

        /// <summary>
        /// This is a method to provide to the IID members the 
        /// TestID item to track the ID.
        /// </summary>
        public int ID { get => Test.ID; set => Test.ID = value; }

        /// <summary>
        ///  Provide the method to access the name of the test.
        /// </summary>
        public string Name
        {
            // Name and ID pass straight through to the wrapped Test, so they change that test.
            get { return Test.Name; }
            set { Test.Name = value; }
        }

        #endregion
        #region IDSISerializer Members

        /// <summary>
        /// Serialization read class
        /// </summary>
        /// <param name="reader">reader to read data</param>
        /// <exception cref="NotImplementedException"></exception>
        public void Read(ProjectReader reader)
        {
            // Every serializer member throws, so this class must not be handed to project reading
            // or writing.
            throw new NotImplementedException();
        }

        /// <summary>
        /// Serialization write class
        /// </summary>
        /// <param name="writer">writer to write data</param>
        public int Write(ProjectWriter writer)
        {
            // Writing throws as well; leave this type out of any object graph that gets written.
            throw new NotImplementedException();
        }

        #endregion

        #region IDSIEmbeddedSerializer Members

        /// <summary>
        /// This method is used to ensure that the strings are not stored
        /// in the tables rather in the same location as the data.
        /// </summary>
        /// <param name="reader">reader to read from</param>
        /// <exception cref="NotImplementedException"></exception>
        public void ReadEmbeddedFormat(ProjectReader reader)
        {
            // The embedded read throws too.
            throw new NotImplementedException();
        }

        /// <summary>
        /// This method writes the data embedded in the same location.  
        /// </summary>
        /// <param name="writer">writer to write to</param>
        public int WriteEmbeddedFormat(ProjectWriter writer)
        {
            // The embedded write throws too.
            throw new NotImplementedException();
        }
        #endregion
        #endregion
    }
}
