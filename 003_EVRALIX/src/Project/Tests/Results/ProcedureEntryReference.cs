/*
 * Holds the settings of a fault-code reference whose result type is a procedure entry: labels for
 * a code-entry form, two flags, and an optional secondary procedure assignment. Setters mark
 * UpdateRequired only on a real change, while Import assigns fields directly so reading XML flags
 * nothing. Import is called once per node name with the base class tried first. WriteXmlValues
 * emits the base values and then these fields under the same names Import recognises.
 */
using System.Xml;
using EVRALIX.Xml;

namespace EVRALIX.Project.Tests.Results
{
    public class ProcedureEntryReference : FaultCodesReference
    {
        public override TestResultsType ResultsType
        {
           get { return TestResultsType.ProcedureEntry; }
        }

        public string CodeName
        {
            get { return _codeName; }
            set
            {
                // Setting the same value returns early, so UpdateRequired is raised only by a real
                // change; every setter below follows this pattern.
                if (_codeName == value) return;
                _codeName = value;
                UpdateRequired = true;
            }
        }
        private string _codeName = string.Empty;

        public string CodeDescription
        {
            get { return _codeDescription; }
            set
            {
                if (_codeDescription == value) return;
                _codeDescription = value;
                UpdateRequired = true;
            }
        }
        private string _codeDescription = string.Empty;

        public string ButtonText
        {
            get { return _buttonText; }
            set
            {
                if (_buttonText == value) return;
                _buttonText = value;
                UpdateRequired = true;
            }
        }
        private string _buttonText = string.Empty;

        public string FormTitle
        {
            get { return _formTitle; }
            set
            {
                if (_formTitle == value) return;
                _formTitle = value;
                UpdateRequired = true;
            }
        }
        private string _formTitle = string.Empty;

        public bool DisplayTestName
        {
            get { return _displayTestName; }
            set
            {
                if (_displayTestName == value) return;
                _displayTestName = value;
                UpdateRequired = true;
            }
        }
        private bool _displayTestName;

        public bool PromptToLoad
        {
            get { return _promptToLoad; }
            set
            {
                if (_promptToLoad == value) return;
                _promptToLoad = value;
                UpdateRequired = true;
            }
        }

        private bool _promptToLoad;

        /// <summary>
        /// Records which secondary procedures this reference applies to; the boolean constructor
        /// sets the index to -1 and the integer constructor clears the all-procedures flag.
        /// </summary>
        public class SecondaryProcedureAssignment
        {
            public bool AllSecondaryProcedures { get; set; }

            public int AssignedSecondaryProcedure { get; set; }

            public SecondaryProcedureAssignment(bool allProcedures)
            {
                AllSecondaryProcedures = allProcedures;
                AssignedSecondaryProcedure = -1;
            }

            public SecondaryProcedureAssignment(int assignedProcedure)
            {
                AssignedSecondaryProcedure = assignedProcedure;
                AllSecondaryProcedures = false;
            }
        }

        /// <summary>
        /// Null means no assignment. Import creates it from whichever of AllProcedures or
        /// AssignedProcedure is read first, and while it is null it is left out of the output.
        /// </summary>
        public SecondaryProcedureAssignment SecondaryAssignment {  get; set; }

        public ProcedureEntryReference()
        {
            InitializeLocalVariables();
        }

        /// <summary>
        /// The base constructor takes its state from the existing reference, then every local field
        /// is reset to the defaults, so none of these settings carry over.
        /// </summary>
        internal ProcedureEntryReference(TestResultsReference oldreference)
            : base(oldreference)
        {
            InitializeLocalVariables();
        }

        /// <summary>
        /// Both constructors call this, so a new reference starts with these form texts, both flags
        /// off and no secondary assignment.
        /// </summary>
        private void InitializeLocalVariables()
        {
            _displayTestName = false;
            _promptToLoad = false;
            _unselectedCodes = false;
            _codeName = "Fault Code";
            _codeDescription = "Enter fault codes from procedure.";
            _buttonText = "Procedure Outcome";
            _formTitle = "Enter Fault Codes";
            SecondaryAssignment = null;
        }

        public override bool Import(MlReader reader, string NodeName)
        {
            // The base class handles its own nodes first; only names it rejects are checked here.
            if (base.Import(reader, NodeName)) return true;

            if (NodeName.Equals("DisplayTestName")) _displayTestName = reader.ReadBooleanNodeValue(NodeName);
            else if (NodeName.Equals("AllProcedures"))
            {
                // If AssignedProcedure was read earlier, the existing object is updated, so both
                // values survive whatever the element order. Creating it here leaves the index at
                // -1 until AssignedProcedure arrives.
                if (SecondaryAssignment != null) SecondaryAssignment.AllSecondaryProcedures = reader.ReadBooleanNodeValue(NodeName);
                else SecondaryAssignment = new SecondaryProcedureAssignment(reader.ReadBooleanNodeValue(NodeName));
            }
            else if (NodeName.Equals("PromptToLoad")) _promptToLoad = reader.ReadBooleanNodeValue(NodeName);
            else if (NodeName.Equals("AssignedProcedure"))
            {
                if (SecondaryAssignment != null) SecondaryAssignment.AssignedSecondaryProcedure = reader.ReadIntNodeValue(NodeName);
                else SecondaryAssignment = new SecondaryProcedureAssignment(reader.ReadIntNodeValue(NodeName));
            }
            else if (NodeName.Equals("CodeName")) _codeName = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals("CodeDescription")) _codeDescription = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals("ButtonText")) _buttonText = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals("FormTitle")) _formTitle = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else return false;

            return true;
        }

        protected override void WriteXmlValues(XmlWriter writer)
        {
            base.WriteXmlValues(writer);
            writer.WriteElementString("DisplayTestName", _displayTestName.ToString());
            writer.WriteElementString("PromptToLoad", _promptToLoad.ToString());
            writer.WriteElementString("CodeName", _codeName);
            writer.WriteElementString("CodeDescription", _codeDescription);
            writer.WriteElementString("ButtonText", _buttonText);
            writer.WriteElementString("FormTitle", _formTitle);
            // Both assignment elements are written together, so reading them back rebuilds the
            // same pair of values.
            if (SecondaryAssignment != null)
            {
                writer.WriteElementString("AllProcedures", SecondaryAssignment.AllSecondaryProcedures.ToString());
                writer.WriteElementString("AssignedProcedure", SecondaryAssignment.AssignedSecondaryProcedure.ToString());
            }
        }
    }
}
