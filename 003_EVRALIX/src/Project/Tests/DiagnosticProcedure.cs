using System;
using System.Collections.Generic;
using System.Linq;
using EVRALIX.Project.Diagnostics;
using EVRALIX.Xml;
using System.Xml;
using System.Xml.Serialization;



namespace EVRALIX.Project.Tests
{
    /// <summary>
    /// Separate class for Diagnostic Procedure to combine with Test for use in the report.
    /// (test procedure ID assigned to the Test ID on load)
    /// </summary>
    public class DiagnosticProcedureTest : Tests.Test
    {
        /// <summary>
        /// Test Procedure
        /// </summary>
        public DiagnosticProcedure DiagnosticProcedure { get; private set; }

        /// <summary>
        /// Test Procedure ID
        /// </summary>
        public override int ID
        {
            // Both ID and TestProcedure_ID read and write the wrapped procedure's ID, so setting
            // either one renumbers the procedure itself.
            get
            {
                return DiagnosticProcedure.ID;
            }
            set
            {
                DiagnosticProcedure.ID = value;
            }
        }

        /// <summary>
        /// Test Procedure ID
        /// </summary>
        public override int TestProcedure_ID
        {
            // Same backing value as ID; the report sees the test and its procedure under one
            // number.
            get
            {
                return DiagnosticProcedure.ID;
            }
            set
            {
                DiagnosticProcedure.ID = value;
            }
        }

        /// <summary>
        /// name
        /// </summary>
        public override string Name
        {
            // Name is held only by the wrapped procedure; renaming here renames the procedure.
            get
            {
                return DiagnosticProcedure.Name;
            }
            set
            {
                DiagnosticProcedure.Name = value;
            }
        }

        /// <summary>
        /// Description
        /// </summary>
        public override string Description
        {
            // Description is stored only on the wrapped procedure, not on this test.
            get
            {
                return DiagnosticProcedure.Description;
            }
            set
            {
                DiagnosticProcedure.Description = value;
            }
        }

        /// <summary>
        /// Null when the procedure has no parent strategy, so callers must accept a test without a
        /// design.
        /// </summary>
        public override ProjectData? ParentDesign => DiagnosticProcedure.ParentStrategy?.Design;

        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="diagnosticProcedure">Diagnostic Procedure</param>
        public DiagnosticProcedureTest(DiagnosticProcedure diagnosticProcedure) : base(true)
        {
            // The procedure must be set before the companion TestProcedure is built, because every
            // overridden member reads through it.
            DiagnosticProcedure = diagnosticProcedure;
            // The companion procedure wraps the same DiagnosticProcedure, so changes through
            // either wrapper land in one object.
            Procedure = new DiagnosticProcedureTestProcedure(diagnosticProcedure);
        }
    }
    /// <summary>
    /// Separate class for Diagnostic Procedure to use in the Report
    /// </summary>
    public class DiagnosticProcedureTestProcedure : TestProcedure
    {
        /// <summary>
        /// The base(true) argument matches the one the test wrapper passes to its own base.
        /// </summary>
        public DiagnosticProcedureTestProcedure(DiagnosticProcedure diagnosticProcedure) : base(true)
        {
            DiagnosticProcedure = diagnosticProcedure;
        }
        /// <summary>
        /// Test Procedure
        /// </summary>
        public DiagnosticProcedure DiagnosticProcedure { get; private set; }

        /// <summary>
        /// Test Procedure ID
        /// </summary>
        public override int ID
        {
            get
            {
                return DiagnosticProcedure.ID;
            }
            set
            {
                DiagnosticProcedure.ID = value;
            }
        }

        /// <summary>
        /// name
        /// </summary>
        public override string Name
        {
            get
            {
                return DiagnosticProcedure.Name;
            }
            set
            {
                DiagnosticProcedure.Name = value;
            }
        }

        /// <summary>
        /// Description
        /// </summary>
        public override string Description
        {
            get
            {
                return DiagnosticProcedure.Description;
            }
            set
            {
                DiagnosticProcedure.Description = value;
            }
        }

        /// <summary>
        /// Outcomes, updated from the diagnostic procedure when read
        /// </summary>
        public override Types.TestOutcomeCollection Outcomes 
        { 
            // Each read refreshes the base outcome collection from the procedure first, so callers
            // always see outcomes that match its current state.
            get
            {
                base.Outcomes.UpdateAsRequired(DiagnosticProcedure);
                return base.Outcomes;
            }
            set
            {
                base.Outcomes = value;
            }
        }

        /// <summary>
        /// Parameters are the procedure's own list, not a copy; edits through this property change
        /// the procedure.
        /// </summary>
        public override List<Types.Parameter> Parameters
        {
            get { return DiagnosticProcedure.Parameters; }
            set { DiagnosticProcedure.Parameters = value; }
        }

        public override Types.DiagMLVersion Version
        {
            get { return DiagnosticProcedure.Version; }
            set { DiagnosticProcedure.Version = value; }
        }

        /// <summary>
        /// The setters ignore their value, so this wrapper always reports itself as a diagnostic
        /// procedure.
        /// </summary>
        public override TestType ComplexTextType { get => TestType.DiagnosticProc; set { } }
        public override TestType TestType { get => TestType.DiagnosticProc; set { } }
        public override TestType TreeTestType => TestType.DiagnosticProc;
    }
}
