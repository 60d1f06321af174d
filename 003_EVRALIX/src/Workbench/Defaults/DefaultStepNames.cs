using EVRALIX.Project;
using EVRALIX.Project.Diagnostics;
using EVRALIX.Project.Maintenance;
using EVRALIX.Project.Tests;
using EVRALIX.Project.Types;
using EVRALIX.Xml;
using System;
using System.Linq;
using System.Xml;

namespace EVRALIX.Workbench.Defaults
{
    /// <summary>
    /// Holds the naming and title templates for one DiagnosticDefaults owner. It reports edits
    /// through UpdateRequired and fills the templates from steps, tests, and fault groups, or from
    /// fixed sample names for previews.
    /// </summary>
    public class DefaultStepNames : IXmlReader, IDisposable
    {
        internal string _testStepName = "{DiagnosticFlowStepName}";
        internal string _faultGroupStepName = "{DiagnosticFlowStepName}";
        internal string _diagnosticProcedureStepName = "{DiagnosticFlowStepName}";
        /// <summary>
        /// The C# literal "\\n" holds a backslash followed by n, not a newline character, and is
        /// saved that way in the XML.
        /// </summary>
        internal string _singleOutcomeTestTitle = "{StepName}\\n{TestName}";
        internal string _multipleOutcomeTestTitle = "{StepName}\\n{TestName}\\n({OutcomeCount} Possible Failure Outcomes)";
        internal string _diagnosticProcedureTitle = "{StepName}\\n{TestName}";
        internal string _faultGroupTitle = "{StepName}\\n{FaultGroupName}";
        /// <summary>
        /// Plain text with no variables; see GetNoFaultsFoundTitleValue.
        /// </summary>
        internal string _noFaultsFoundTitle = "No Faults Found";

        private bool _updateRequired = false;

        public DefaultStepNames(DiagnosticDefaults parent)
        {
            Parent = parent;
        }

        /// <summary>
        /// Raised whenever UpdateRequired is assigned. It is not raised by Import or
        /// ResetUpdateRequired.
        /// </summary>
        public event EventHandler? UpdateStateChanged;

        private void OnUpdateStateChanged(EventArgs e)
        {
            UpdateStateChanged?.Invoke(this, e);
        }

        /// <summary>
        /// For use in the design, this property descibes what the default 
        /// step name is for a test. The value will be a string 
        /// that may include the variable {DiagnosticFlowStepName}
        /// that will be filled in when defaults are applied to the design.
        /// </summary>
        public string TestStepName
        {
            get => _testStepName;
            set
            {
                // An unchanged value returns early, so an unchanged edit never marks the defaults
                // as needing an update. The other setters follow the same rule.
                if (_testStepName == value) { return; }
                _testStepName = value;
                UpdateRequired = true;
            }
        }

        /// <summary>
        /// For use in the design, this property descibes what the default 
        /// step name is for a Fault Group. The value will be a string 
        /// that may include the variable {DiagnosticFlowStepName}
        /// that will be filled in when defaults are applied to the design.
        /// </summary>
        public string FaultGroupStepName
        {
            get => _faultGroupStepName;
            set
            {
                if (_faultGroupStepName == value) { return; }
                _faultGroupStepName = value;
                UpdateRequired = true;
            }
        }

        /// <summary>
        /// For use in the design, this property descibes what the default 
        /// step name is for a Diagvostic Procedure (pointer from FLowchart to Design).
        /// The value will be a string that may include the variable {DiagnosticFlowStepName}
        /// that will be filled in when defaults are applied to the design.
        /// </summary>
        public string DiagnosticProcedureStepName
        {
            get => _diagnosticProcedureStepName;
            set
            {
                if (_diagnosticProcedureStepName == value) { return; }
                _diagnosticProcedureStepName = value;
                UpdateRequired = true;
            }
        }

        /// <summary>
        /// For use in the display (diagram and report), this property descibes what the default 
        /// details title should be for a test that has only one outcome. The title can include
        /// newline commands of "\n".
        /// What gets displayed in the title may include the following variables (case sensitive):
        /// {StepName}, {TestName}, and any defined attribute values.
        /// that will be filled in when the text is actually displayed based on the properties of the test.
        /// </summary>
        public string SingleOutcomeTestTitle
        {
            get => _singleOutcomeTestTitle;
            set
            {
                if (_singleOutcomeTestTitle == value) { return; }
                _singleOutcomeTestTitle = value;
                UpdateRequired = true;
            }
        }

        /// <summary>
        /// For use in the display (diagram and report), this property descibes what the default 
        /// details title should be for a test that has multiple failure outcomes. The title can include
        /// newline commands of "\n".
        /// What gets displayed in the title may include the following variables (case sensitive):
        /// {StepName}, {TestName}, {OutcomeCount}, and any defined attribute values.
        /// that will be filled in when the text is actually displayed based on the properties of the test.
        /// </summary>
        public string MultipleOutcomeTestTitle
        {
            get => _multipleOutcomeTestTitle;
            set
            {
                if (_multipleOutcomeTestTitle == value) { return; }
                _multipleOutcomeTestTitle = value;
                UpdateRequired = true;
            }
        }

        /// <summary>
        /// For use in the display (diagram and report), this property descibes what the default 
        /// details title should be for a diagnostic procedure (pointer from Flowchart to Design => TEST element. The title can include
        /// newline commands of "\n".
        /// What gets displayed in the title may include the following variables (case sensitive):
        /// {StepName}, {TestName}, {StepDescription}, {ProcedureName}, {ProcedureDescription}
        /// that will be filled in when the text is actually displayed based on the properties of the test.
        /// </summary>
        public string DiagnosticProcedureTitle
        {
            get => _diagnosticProcedureTitle;
            set
            {
                if (_diagnosticProcedureTitle == value) { return; }
                _diagnosticProcedureTitle = value;
                UpdateRequired = true;
            }
        }

        /// <summary>
        /// For use in the displays (diagram and report), this property descibes what the default 
        /// details title should be for a Fault Group. The title can include
        /// newline commands of "\n".
        /// What gets displayed in the title may include the following variables (case sensitive):
        /// {StepName}, {FaultGroupName}, {FaultCode}
        /// that will be filled in when the text is actually displayed based on the properties of the test.
        /// </summary>
        public string FaultGroupTitle
        {
            get => _faultGroupTitle;
            set
            {
                if (_faultGroupTitle == value) { return; }
                _faultGroupTitle = value;
                UpdateRequired = true;
            }
        }

        /// <summary>
        /// For use in the displays (diagram and report), this property descibes what the default
        /// details title should be when no faults are found. The title can include
        /// newline commands of "\n", This text will not be formatted to include variables.
        /// </summary>
        public string NoFaultsFoundTitle
        {
            get => _noFaultsFoundTitle;
            set
            {
                if (_noFaultsFoundTitle == value) { return; }
                _noFaultsFoundTitle = value;
                UpdateRequired = true;
            }
        }

        /// <summary>
        /// The Workbench uses this propety to keep track if the object has 
        /// been modified since the last time the the system was last updated.
        /// </summary>
        public bool UpdateRequired
        {
            get => _updateRequired;
            // Raises UpdateStateChanged on every assignment, including false and repeated values.
            // The property setters above only reach here when their value actually changes.
            set
            {
                _updateRequired = value;
                this.OnUpdateStateChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// The Workbench uses this to clear the update flag once the structures
        /// dependent on these settings have been updated.
        /// </summary>
        public void ResetUpdateRequired()
        {
            // Clears the flag without raising UpdateStateChanged, unlike assigning UpdateRequired
            // = false.
            _updateRequired = false;
        }

        /// <summary>
        /// Returns a reference to the owning DiagnosticDefaults.
        /// </summary>
        public DiagnosticDefaults Parent { get; private set; }

        /// <summary>
        /// Triggers freeing all resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        public void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Detaches every subscriber so handlers are not kept reachable through this object
                // after disposal.
                if (UpdateStateChanged != null)
                {
                    foreach (EventHandler d in UpdateStateChanged.GetInvocationList().Cast<EventHandler>())
                    {
                        UpdateStateChanged -= d;
                    }
                }
                // Cleared so this object no longer holds the owner. The Parent?. calls in the
                // fault code lookups depend on this being allowed to be null.
                Parent = null!;
            }
        }

        /// <summary>
        /// Fields are assigned directly here, so loading never sets UpdateRequired or raises
        /// UpdateStateChanged. A missing or empty text node leaves the template as an empty string
        /// rather than keeping the built-in default. Returns false for any node name it does not
        /// own, so the caller can offer that node to other readers.
        /// </summary>
        public bool Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("TestStepName")) { _testStepName = reader.ReadTextNodeValue(NodeName) ?? string.Empty; }
            else if (NodeName.Equals("FaultGroupStepName")) { _faultGroupStepName = reader.ReadTextNodeValue(NodeName) ?? string.Empty; }
            else if (NodeName.Equals("DiagnosticProcedureStepName")) { _diagnosticProcedureStepName = reader.ReadTextNodeValue(NodeName) ?? string.Empty; }

            else if (NodeName.Equals("SingleOutcomeTestTitle")) { _singleOutcomeTestTitle = reader.ReadTextNodeValue(NodeName) ?? string.Empty; }
            else if (NodeName.Equals("MultipleOutcomeTestTitle")) { _multipleOutcomeTestTitle = reader.ReadTextNodeValue(NodeName) ?? string.Empty; }
            else if (NodeName.Equals("ProcedureOutcomeTestTitle")) { _diagnosticProcedureTitle = reader.ReadTextNodeValue(NodeName) ?? string.Empty; }
            else if (NodeName.Equals("FaultGroupTitle")) { _faultGroupTitle = reader.ReadTextNodeValue(NodeName) ?? string.Empty; }
            else if (NodeName.Equals("NoFaultsFoundTitle")) { _noFaultsFoundTitle = reader.ReadTextNodeValue(NodeName) ?? string.Empty; }

            else { return false; }
            return true;
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("DefaultStepNames");

            writer.WriteElementString("TestStepName", _testStepName);
            writer.WriteElementString("FaultGroupStepName", _faultGroupStepName);
            writer.WriteElementString("DiagnosticProcedureStepName", _diagnosticProcedureStepName);

            writer.WriteElementString("SingleOutcomeTestTitle", _singleOutcomeTestTitle);
            writer.WriteElementString("MultipleOutcomeTestTitle", _multipleOutcomeTestTitle);
            // The element name ProcedureOutcomeTestTitle differs from the property name
            // DiagnosticProcedureTitle. It must match the name checked in Import, or saved titles
            // will not load back.
            writer.WriteElementString("ProcedureOutcomeTestTitle", _diagnosticProcedureTitle);
            writer.WriteElementString("FaultGroupTitle", _faultGroupTitle);
            writer.WriteElementString("NoFaultsFoundTitle", _noFaultsFoundTitle);

            writer.WriteEndElement();
        }

        public string GetTestStepNameValue(AbstractStep step)
        {
            string designStepName = step.Name;

            // Get the test's attributes.
            AttributeCollection? attributes = null;
            // Attributes are null unless the step runs a test that has a Test object. The template
            // then fills only the three values below.
            if (step.Execution is TestExecution execution) { attributes = execution.Test?.Attributes; }

            // Extract the test numbers from the step name.
            string[] numberText = designStepName.Replace("Test", string.Empty).Trim().Split('-');
            int detectionTestNumber = 0;
            int isolationTestNumber = 0;
            if (numberText.Length != 0) { if (!int.TryParse(numberText[0], out detectionTestNumber)) { detectionTestNumber = 0; } }
            if (numberText.Length > 1) { if (!int.TryParse(numberText[1], out isolationTestNumber)) { isolationTestNumber = 0; } }

            DiagnosticDefaults.ParamValues[] additionalParams = [
                new("DiagnosticFlowStepName", designStepName),
                new("DetectionTestNumber", detectionTestNumber),
                new("IsolationTestNumber", isolationTestNumber)];

            // Format and return the value.
            return DiagnosticDefaults.FormatForWindowsControls(DiagnosticDefaults.GetFormatedValue(_testStepName, additionalParams, attributes));
        }

        public string GetPreviewTestStepNameValue(string designStepName, AttributeCollection attributes)
        {
            // Extract the test numbers from the step name.
            string[] numberText = designStepName.Replace("Test", string.Empty).Trim().Split('-');
            int detectionTestNumber = 0;
            int isolationTestNumber = 0;
            if (numberText.Length != 0) { if (!int.TryParse(numberText[0], out detectionTestNumber)) { detectionTestNumber = 0; } }
            if (numberText.Length > 1) { if (!int.TryParse(numberText[1], out isolationTestNumber)) { isolationTestNumber = 0; } }

            DiagnosticDefaults.ParamValues[] additionalParams = [
                new("DiagnosticFlowStepName", designStepName),
                new("DetectionTestNumber", detectionTestNumber),
                new("IsolationTestNumber", isolationTestNumber)];

            // Format and return the value.
            return DiagnosticDefaults.FormatForWindowsControls(DiagnosticDefaults.GetFormatedValue(_testStepName, additionalParams, attributes));
        }

        public string GetFaultGroupStepNameValue(ProjectData design, AbstractStep step)
        {
            string designStepName = step.Name;
            // "Fault Group #7" becomes "7", and then 7 at the TryParse below. A name with no plain
            // integer left yields FaultGroupNumber 0.
            string faultGroupNumberText = designStepName.Replace("Fault Group", string.Empty).Trim().Replace("#", string.Empty).Trim();

            // Get the Fault Group Maintenance Procedure's attributes.
            AttributeCollection? attributes = null;
            MaintenanceProcedure? mainProc = null;
            // Attributes and the fault code source are looked up only for maintenance procedure
            // executions. For any other step, or an ID that is not found, mainProc stays null.
            if (step.Execution.ExecutionType == ExecutionType.MaintenanceProcedure)
            {
                mainProc = design.FindMaintenanceProcedureByID(step.Execution.ID);
                if (mainProc != null) { attributes = mainProc.Attributes; }
            }

            // Extract the fault group numbers from the step name.
            if (!int.TryParse(faultGroupNumberText, out var faultGroupNumber)) { faultGroupNumber = 0; }

            DiagnosticDefaults.ParamValues[] additionalParams = [
                new("DiagnosticFlowStepName", designStepName),
                new("FaultGroupNumber", faultGroupNumber),
                new("FaultCode", Parent?.GetFaultCodeValue(mainProc!) ?? string.Empty)];

            // Format and return the value.
            return DiagnosticDefaults.FormatForWindowsControls(DiagnosticDefaults.GetFormatedValue(_faultGroupStepName, additionalParams, attributes));
        }



        public string GetSingleOutcomeTestTitleValue(AbstractStep step)
        {
            // The step name is built from the test step name template first and then inserted as
            // {StepName}, so this title nests one template inside another.
            string flowchartStepName = GetTestStepNameValue(step);
            string testName = string.Empty;

            // Get the Test Title and attributes.
            AttributeCollection? attributes = null;
            if (step.Execution is TestExecution execution)
            {
                testName = execution.Test?.TestDetails?.Name ?? string.Empty;
                attributes = execution.Test?.Attributes;
            }

            DiagnosticDefaults.ParamValues[] additionalParams = [
                new("StepName", flowchartStepName),
                new("TestName", testName)];

            // Format and return the value.
            return DiagnosticDefaults.FormatForWindowsControls(DiagnosticDefaults.GetFormatedValue(_singleOutcomeTestTitle, additionalParams, attributes));
        }

        public string GetSingleOutcomePreviewTestTitleValue(Test test)
        {
            // Uses the fixed sample step name "Test 1-1", so previews always see detection and
            // isolation numbers of 1.
            string flowchartStepName = GetPreviewTestStepNameValue("Test 1-1", test.Attributes);
            string testName = test.TestDetails?.Name ?? string.Empty;

            // Get the Test's attributes.
            AttributeCollection? attributes = test.Attributes;

            DiagnosticDefaults.ParamValues[] additionalParams = [
                new("StepName", flowchartStepName),
                new("TestName", testName)];

            // Format and return the value.
            return DiagnosticDefaults.FormatForWindowsControls(DiagnosticDefaults.GetFormatedValue(_singleOutcomeTestTitle, additionalParams, attributes));
        }

        public string GetMultiOutcomeTestTitleValue(AbstractStep step)
        {
            string flowchartStepName = GetTestStepNameValue(step);
            string testName = string.Empty;

            // Get the Test Title and attributes.
            AttributeCollection? attributes = null;
            int outcomeCount = 0;
            if (step.Execution is TestExecution execution)
            {
                testName = execution.Test?.TestDetails?.Name ?? string.Empty;
                attributes = execution.Test?.Attributes;
                // The count comes from the step's fail branches in the flow. The preview version
                // counts the procedure's fail outcomes instead. A step that is not a test
                // execution shows 0.
                outcomeCount = execution.FailSteps.Count;
            }
            DiagnosticDefaults.ParamValues[] additionalParams = [
                new("StepName", flowchartStepName),
                new("TestName", testName),
                new("OutcomeCount", outcomeCount)];

            // Format and return the value.
            return DiagnosticDefaults.FormatForWindowsControls(DiagnosticDefaults.GetFormatedValue(_multipleOutcomeTestTitle, additionalParams, attributes));
        }

        public string GetMultiOutcomePreviewTestTitleValue(Test test)
        {
            string flowchartStepName = GetPreviewTestStepNameValue("Test 1-1", test.Attributes);
            string testName = test.TestDetails?.Name ?? string.Empty;

            // Get the Test's attributes.
            AttributeCollection? attributes = test.Attributes;
            // Falls back to 0 when the test has no procedure.
            int outcomeCount = test.Procedure?.Outcomes.GetFailOutcomes().Count ?? 0;

            DiagnosticDefaults.ParamValues[] additionalParams = [
                new("StepName", flowchartStepName),
                new("TestName", testName),
                new("OutcomeCount", outcomeCount)];

            // Format and return the value.
            return DiagnosticDefaults.FormatForWindowsControls(DiagnosticDefaults.GetFormatedValue(_multipleOutcomeTestTitle, additionalParams, attributes));
        }

        public string GetDiagnosticProcedureTestTitleValue(ProjectData design, AbstractStep step)
        {
            string flowchartStepName = GetTestStepNameValue(step);
            Test? test = design?.Tests.FindTestByDiagnosticStep(step);

            // Name order is the test details name, then the test's own name, then the step name
            // when no test is found, including when design is null.
            string testName = test != null ? (test.TestDetails != null ? test.TestDetails.Name : test.Name) : flowchartStepName;
            string stepDescription = step.Description;
            string procedureName = string.Empty;
            string procedureDescription = string.Empty;

            // Get the Test Title and attributes.
            if (step.Execution is DiagnosticProcedureExecution execution)
            {
                procedureName = execution.Procedure?.Name ?? string.Empty;
                procedureDescription = execution.Procedure?.Description ?? string.Empty;
            }

            // Shares the formatting overload below with the preview, so both fill the same five
            // variables.
            return GetDiagnosticProcedureTestTitleValue(testName, flowchartStepName, stepDescription, procedureName, procedureDescription);
        }

        public string GetDiagnosticProcedurePreviewTestTitleValue(DiagnosticProcedure procedure)
        {
            string flowchartStepName = "Test 1-1";
            Test? test = procedure.Test;

            string testName = test != null ? (test.TestDetails != null ? test.TestDetails.Name : test.Name) : flowchartStepName;
            string procedureName = procedure.Name;
            string procedureDescription = procedure.Description;

            // testName is passed in the stepDescription position, so {StepDescription} previews as
            // the test name.
            return GetDiagnosticProcedureTestTitleValue(testName, flowchartStepName, testName, procedureName, procedureDescription);
        }

        public string GetDiagnosticProcedureTestTitleValue(string testName, string stepName, string stepDescription, string procedureName, string procedureDescription)
        {
            DiagnosticDefaults.ParamValues[] additionalParams = [
                new("StepName", stepName),
                new("TestName", testName),
                new("StepDescription", stepDescription),
                new("ProcedureName", procedureName),
                new("ProcedureDescription", procedureDescription)];

            // Format and return the value.
            return DiagnosticDefaults.FormatForWindowsControls(DiagnosticDefaults.GetFormatedValue(_diagnosticProcedureTitle, additionalParams, null));
        }

        public string GetFaultGroupTitleValue(ProjectData design, AbstractStep step)
        {
            string flowchartStepName = GetFaultGroupStepNameValue(design, step);
            string faultGroupName = string.Empty;

            // Get the Fault Group's name and attributes.
            AttributeCollection? attributes = null;
            MaintenanceProcedure? mainProc = null;
            // Checks the execution's runtime type, while GetFaultGroupStepNameValue checks
            // ExecutionType, so the two lookups can disagree on attributes and the fault code.
            if (step.Execution is MaintenanceProcedureExecution execution)
            {
                mainProc = design.FindMaintenanceProcedureByID(execution.ID);
                if (mainProc != null) { attributes = mainProc.Attributes; }
                if (step.FaultGroup != null)
                {
                    faultGroupName = step.FaultGroup.Name;
                }
                else
                {
                    // This placeholder is used only for maintenance procedure executions with no
                    // fault group. Other executions leave the name empty.
                    faultGroupName = "<Unknown Fault Group>";
                }
            }
            DiagnosticDefaults.ParamValues[] additionalParams = [
                new("StepName", flowchartStepName),
                new("FaultGroupName", faultGroupName),
                new("FaultCode", Parent?.GetFaultCodeValue(mainProc!) ?? string.Empty)];

            // Format and return the value.
            return DiagnosticDefaults.FormatForWindowsControls(DiagnosticDefaults.GetFormatedValue(_faultGroupTitle, additionalParams, attributes));
        }

        public string GetFaultGroupPreviewTitleValue(FaultGroup faultGroup)
        {
            // A fixed sample name matching the "Fault Group #n" pattern parsed in
            // GetFaultGroupStepNameValue.
            string flowchartStepName = "Fault Group #1";
            string faultGroupName = faultGroup.Name;

            // Get the Fault Group's name and attributes.
            AttributeCollection? attributes = null;
            MaintenanceProcedure? mainProc = faultGroup.AssignedMaintenanceProcedure;

            DiagnosticDefaults.ParamValues[] additionalParams = [
                new("StepName", flowchartStepName),
                new("FaultGroupName", faultGroupName),
                new("FaultCode", Parent?.GetFaultCodeValue(mainProc!) ?? string.Empty)];

            // Format and return the value.
            return DiagnosticDefaults.FormatForWindowsControls(DiagnosticDefaults.GetFormatedValue(_faultGroupTitle, additionalParams, attributes));
        }

        public string GetNoFaultsFoundTitleValue()
        {
            // Not passed through GetFormatedValue, so any braces in this text are shown as typed.
            return DiagnosticDefaults.FormatForWindowsControls(_noFaultsFoundTitle);
        }
    }
}
