/*
 * Holds the settings for turning a diagnostic procedure into conditions, together with the
 * conditions built or imported. BuildConditions passes this object to
 * Condition.BuildConditionFromDiagnosticStep for each maintenance-procedure step. That code reads
 * GetTestID, RootFailuresCondition, UseDetailsInstructions and DetailsAttribute from it while
 * forming each condition. Property setters mark the set dirty and raise UpdateStateChanged, and
 * renaming also raises ConditionSetNameChanged. Import fills fields directly from XML, WriteXml
 * stores the settings, and Update copies settings from another set through the setters so those
 * events fire.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

using EVRALIX.Xml;
using EVRALIX.Enums;
using EVRALIX.Collections;
using EVRALIX.Project.Design;

using EVRALIX.Project;
using EVRALIX.Project.Types;
using EVRALIX.Project.Diagnostics;
using EVRALIX.Project.Maintenance;
using EVRALIX.Project.Tests;
using EVRALIX.Project.Tests.Results;
using MatchType = EVRALIX.Project.Tests.Results.MatchType;

namespace EVRALIX.DataConverters.ATEasyCDN
{
	/// <summary>
	/// A class to faciliate the conversion from ATEasy to CDN files.
	/// </summary>
	public class ConditionSet : IXmlReader
	{
        #region Variables

	    private string name;
        private bool dumpAnalyzeResultsToLog;
        private bool displayAnalyzeDialog;
        private int maxNumberOfFaultsToDump;
        private bool useDetailsInstructions;
        /// <summary>
        /// Name of the attribute template whose value supplies detailed repair text through
        /// Condition.DetailedInstructions.
        /// </summary>
        private string detailsAttribute;
        /// <summary>
        /// Chooses how GetTestID names a test: by its name, or otherwise by the value of the
        /// attribute named by attributeName.
        /// </summary>
        private MatchType matchType;
        private string attributeName;
        /// <summary>
        /// Decides whether root failures become chains under repair items: Never, MultipleOnly when
        /// the parent holds several, or Always.
        /// </summary>
        private RootFailuresCondition rootFailuresCondition;

	    private bool updateRequired;

        #endregion

        #region Events

        /// <summary>
        /// Raised only when UpdateRequired actually changes.
        /// </summary>
        public event EventHandler UpdateStateChanged;
        /// <summary>
        /// Raised on every real change of Name, after UpdateRequired has been set.
        /// </summary>
        public event EventHandler ConditionSetNameChanged;

        private void OnUpdateStateChanged(EventArgs e)
        {
            UpdateStateChanged?.Invoke(this, e);
        }

        private void OnConditionSetNameChanged(EventArgs e)
        {
            ConditionSetNameChanged?.Invoke(this, e);
        }

        #endregion

        #region Properties

        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                // An unchanged name does nothing; a change marks the set dirty and always raises
                // ConditionSetNameChanged, while UpdateStateChanged fires only if the set was
                // clean before.
                if (this.name != value)
                {
                    name = value;
                    UpdateRequired = true;
                    OnConditionSetNameChanged(EventArgs.Empty);
                }
            }
        }

        public bool DumpAnalyzeResultsToLog
        {
            get
            {
                return this.dumpAnalyzeResultsToLog;
            }
            set
            {
                if (this.dumpAnalyzeResultsToLog != value)
                {
                    dumpAnalyzeResultsToLog = value;
                    UpdateRequired = true;
                }
            }
        }

        public bool DisplayAnalyzeDialog
        {
            get
            {
                return this.displayAnalyzeDialog;
            }
            set
            {
                if (this.displayAnalyzeDialog != value)
                {
                    displayAnalyzeDialog = value;
                    UpdateRequired = true;
                }
            }
        }

        public int MaxNumberOfFaultsToDump
        {
            get
            {
                return this.maxNumberOfFaultsToDump;
            }
            set
            {
                if (this.maxNumberOfFaultsToDump != value)
                {
                    maxNumberOfFaultsToDump = value;
                    UpdateRequired = true;
                }
            }
        }

        public bool UseDetailsInstructions
        {
            get
            {
                return this.useDetailsInstructions;
            }
            set
            {
                if (this.useDetailsInstructions != value)
                {
                    useDetailsInstructions = value;
                    UpdateRequired = true;
                }
            }
        }

        public string DetailsAttribute
        {
            get
            {
                return this.detailsAttribute;
            }
            set
            {
                if (this.detailsAttribute != value)
                {
                    detailsAttribute = value;
                    UpdateRequired = true;
                }
            }
        }

        public MatchType MatchType
        {
            get
            {
                return this.matchType;
            }
            set
            {
                if (this.matchType != value)
                {
                    this.matchType = value;
                    UpdateRequired = true;
                }
            }
        }

        public string AttributeName
        {
            get
            {
                return this.attributeName;
            }
            set
            {
                if (this.attributeName != value)
                {
                    this.attributeName = value;
                    UpdateRequired = true;
                }
            }
        }

        public RootFailuresCondition RootFailuresCondition
        {
            get { return this.rootFailuresCondition; }
            set
            {
                if (this.rootFailuresCondition != value)
                {
                    this.rootFailuresCondition = value;
                    UpdateRequired = true;
                }
            }
        }

        /// <summary>
        /// Filled by BuildConditions or by Condition elements during Import; changing the list
        /// itself does not touch UpdateRequired.
        /// </summary>
        public List<Condition> Conditions
        {
            get;
            private set;
        }

        /// <summary>
        /// Writing the same value does nothing; a change raises UpdateStateChanged, so it fires on
        /// the transition, not on every edit.
        /// </summary>
        public bool UpdateRequired
        {
            get
            {
                return this.updateRequired;
            }
            set
            {
                if (this.updateRequired != value)
                {
                    this.updateRequired = value;
                    this.OnUpdateStateChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Clears the flag without raising UpdateStateChanged.
        /// </summary>
        public void ResetUpdateRequired()
        {
            this.updateRequired = false;
        }

        #endregion

        #region Constructors and destructors

        /// <summary>
        /// Defaults: name ConditionSet1, logging and dialog on, up to 10 faults, detailed
        /// instructions off, tests matched by name, root failures never listed.
        /// </summary>
        public ConditionSet()
		{
            this.name = "ConditionSet1";
            this.dumpAnalyzeResultsToLog = true;
            this.displayAnalyzeDialog = true;
            this.maxNumberOfFaultsToDump = 10;
            this.useDetailsInstructions = false;
            this.detailsAttribute = string.Empty;
            this.matchType = MatchType.TestName;
            this.attributeName = string.Empty;
            this.rootFailuresCondition = RootFailuresCondition.Never;
            this.Conditions = new List<Condition>();
        }

        #endregion

        /// <summary>
        /// Appends one condition per maintenance-procedure step without clearing Conditions first,
        /// so a second call adds a second copy of each. Cast throws InvalidCastException if any
        /// entry is not a DiagnosticStep.
        /// </summary>
        public void BuildConditions(ProjectData design, DiagnosticProcedure dproc)
		{
            foreach (DiagnosticStep step in dproc.DiagnosticSteps.Cast<DiagnosticStep>())
			{
				if (step.Execution.ExecutionType == ExecutionType.MaintenanceProcedure)
				{
					Condition? condition = Condition.BuildConditionFromDiagnosticStep(this, step, design, dproc);

					if (condition != null)
						this.Conditions.Add(condition);
				}
			}
		}

		/// <summary>
		/// Returns an ID for the step.
		/// </summary>
		/// <param name="design">The design context to use.</param>
		/// <param name="internalID">The internal ID for the step.</param>
		/// <returns>An ID for the step.</returns>
		public string GetTestID(ProjectData design, int internalID)
		{
			// An unknown test ID yields the empty string, which then appears in a condition
			// expression as a bare "=PASS" or "=FAIL".
			Test? test = design.Tests.FindTestByID(internalID);
			if (test == null)
				return string.Empty;

			// In TestName mode spaces become underscores, so "Power On" gives "Power_On"; any
			// other mode returns the first attribute whose template name equals AttributeName
			// exactly, or empty if there is none or its value is null.
			if (this.MatchType == MatchType.TestName)
				return test.Name.Replace(' ','_');

			foreach (Attr attr in test.Attributes)
			{
				if (attr.Template != null &&
					attr.Template.Name.Equals(this.AttributeName))

				{
					return (attr.Value != null) ? attr.Value.ToString() : string.Empty;
				}
			}

			return string.Empty;
		}

		/// <summary>
		/// Imports settings from an XmlTextReader.
		/// </summary>
		/// <param name="reader">The MlReader object to use.</param>
		/// <param name="NodeName">The XML tag to use for the settings.</param>
		/// <returns>True if the data was imported; else false.</returns>
		public bool Import(MlReader reader, string NodeName)
		{
			// Fields are set directly, so importing neither marks the set dirty nor raises events;
			// unknown tags return false for the caller to handle.
			if (NodeName.Equals("Name"))
            {
				this.name = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
			}
			else if (NodeName.Equals("DumpAnalyzeResultsToLog"))
            {
				this.dumpAnalyzeResultsToLog = reader.ReadBooleanNodeValue(NodeName);
			}
			else if (NodeName.Equals("DisplayAnalyzeDialog"))
            {
				this.displayAnalyzeDialog = reader.ReadBooleanNodeValue(NodeName);
			}
			else if (NodeName.Equals("MaxNumberOfFaultsToDump"))
            {
				this.maxNumberOfFaultsToDump = reader.ReadIntNodeValue(NodeName);
			}
			else if (NodeName.Equals("UseDetailsInstructions"))
            {
				this.useDetailsInstructions = reader.ReadBooleanNodeValue(NodeName);
			}
			else if (NodeName.Equals("DetailsAttribute"))
            {
				this.detailsAttribute = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
			}
			else if (NodeName.Equals("MatchType"))
            {
				// A missing value falls back to the TestName string before it is parsed.
				string matchTypeStr = reader.ReadTextNodeValue(NodeName) ?? MatchType.TestName.ToString();

                this.matchType = MatchTypeClass.ParseString(matchTypeStr);
			}
            else if (NodeName.Equals("AttributeName"))
            {
				this.attributeName = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
			}
            else if (NodeName.Equals("RootFailuresCondition"))
            {
                // A missing value becomes "Never", and ParseString also maps any unrecognised
                // string to Never.
                string condStr = reader.ReadTextNodeValue(NodeName) ?? RootFailuresCondition.Never.ToString();

                this.rootFailuresCondition = RootFailuresConditionClass.ParseString(condStr);
			}
			else if (NodeName.Equals("Condition"))
            {
				// Each Condition element is read as a whole and appended; a null result is
				// dropped.
				Condition? condition = reader.ReadClassData<Condition>(NodeName);

				if (condition != null)
					this.Conditions.Add(condition);
			}
			else
				return false;

			return true;
		}

		public void WriteXml(XmlWriter writer)
		{
			// Writes the nine settings as text inside a ConditionSet element, the two enumerations
			// through their XML strings; the Conditions list is not part of this element.
			writer.WriteStartElement("ConditionSet");
				writer.WriteElementString("Name", this.name);
				writer.WriteElementString("DumpAnalyzeResultsToLog", this.dumpAnalyzeResultsToLog.ToString());
				writer.WriteElementString("DisplayAnalyzeDialog", this.displayAnalyzeDialog.ToString());
				writer.WriteElementString("MaxNumberOfFaultsToDump", this.maxNumberOfFaultsToDump.ToString());
				writer.WriteElementString("UseDetailsInstructions", this.useDetailsInstructions.ToString());
				writer.WriteElementString("DetailsAttribute", this.detailsAttribute);
				writer.WriteElementString("MatchType", this.matchType.ToXmlString());
				writer.WriteElementString("AttributeName", this.attributeName);
				writer.WriteElementString("RootFailuresCondition", this.rootFailuresCondition.ToXmlString());
			writer.WriteEndElement();
		}

        /// <summary>
        /// Copies the nine settings through the property setters, so each real change marks this
        /// set dirty and a name change raises ConditionSetNameChanged; Conditions is left as it is,
        /// and a null argument is ignored.
        /// </summary>
        public void Update(ConditionSet conditionSet)
        {
            if (conditionSet == null)
                return;

            AttributeName = conditionSet.AttributeName;
            DetailsAttribute = conditionSet.DetailsAttribute;
            DisplayAnalyzeDialog = conditionSet.DisplayAnalyzeDialog;
            DumpAnalyzeResultsToLog = conditionSet.DumpAnalyzeResultsToLog;
            MatchType = conditionSet.MatchType;
            MaxNumberOfFaultsToDump = conditionSet.MaxNumberOfFaultsToDump;
            Name = conditionSet.Name;
            RootFailuresCondition = conditionSet.RootFailuresCondition;
            UseDetailsInstructions = conditionSet.UseDetailsInstructions;
        }
	}
}
