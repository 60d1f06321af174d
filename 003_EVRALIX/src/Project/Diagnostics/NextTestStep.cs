using EVRALIX.Xml;


namespace EVRALIX.Project.Diagnostics
{
    /// <summary>
    /// Class that holds the information to the next test step
    /// </summary>
    public class NextTestStep : EVRALIX.Serialization.IDSISerializer, IXmlReader
    {
        /// <summary>
        /// Written ahead of the fields. Read skips it without checking the value.
        /// </summary>
        private static readonly short FILEVER = 100;

        public int Outcome_ID { get; set; }

        public int DiagnosticStep_ID { get; set; }

        public NextStepType StepType { get; set; }

        /// <summary>
        /// Instantiate an instance of a NextTestStep
        /// </summary>
        public NextTestStep()
        {
            Initialize();
        }

        public void Initialize()
        {
            Outcome_ID = 0;
            DiagnosticStep_ID = 0;
            // Defaults: no outcome, no next step, and a passed result.
            StepType = NextStepType.TestPassed;
        }

        /// <summary>
        /// deserialize the object in the stream
        /// </summary>
        /// <param name="reader">A reader initialized at the start of the stream</param>
        public void Read(EVRALIX.Serialization.ProjectReader reader)
        {
            // version data
            reader.ReadInt16();
            // Fields must be read in the exact order Write emits them: version, outcome, step,
            // type.
            Outcome_ID = reader.ReadInt32();
            DiagnosticStep_ID = reader.ReadInt32();
            StepType = (NextStepType)reader.ReadByte();
        }

        /// <summary>
        /// serialize the object into the stream
        /// </summary>
        /// <param name="writer">A writer initialized at the start of the stream</param>
        /// <returns>number of bytes written to the stream</returns>
        public int Write(EVRALIX.Serialization.ProjectWriter writer)
        {
            writer.Write(FILEVER);               // data version number
            writer.Write(Outcome_ID);
            writer.Write(DiagnosticStep_ID);
            // StepType is stored as one byte, so its values must fit 0 to 255 to survive a round
            // trip.
            writer.Write((Byte)StepType);

            // Fixed size: 2 + 4 * 2 + 1 = 11 bytes.
            return sizeof(short) + sizeof(int) * 2 + sizeof(byte);
        }


        /// <summary>
        /// override of ToString()
        /// </summary>
        /// <returns>Description</returns>
        public override string ToString()
        {
            return this.StepType.ToString();
        }

        public bool IsPassTest()
        {
            return this.StepType.IsPassTest();
        }

        /// <summary>
        /// wrapper for finding the Fail/Pass status of this test
        /// </summary>
        public bool IsFailTest()
        {
            return this.StepType.IsFailTest();
        }

        /// <summary>
        /// Handles one XML child node. It returns false for any other node name so the caller can
        /// deal with it.
        /// </summary>
        public bool Import(MlReader reader, string NodeName)
        {
            bool rv = true;
            if (NodeName.Equals("TestProcedureOutcome_ID"))
            {
                // get the test outcome id.
                string outcome = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
                // An unknown outcome, or no MainLoader, leaves Outcome_ID at 0.
                this.Outcome_ID = ProjectLoader.MainLoader?.GetTestOutcomeID(outcome) ?? 0;

                // it may be the case that this is a pass/fail enum. In that case, find out the Enum value
                if (reader.Parameters != null && reader.Parameters.Length > 0 && reader.Parameters[0] is Tests.Test)
                {
                    Tests.Test test = reader.Parameters[0] as Tests.Test;
                    Tests.TestProcedure proc = test.Procedure;
                    if (proc != null)
                    {
                        Types.TestOutcome item = proc.Outcomes.Find(this.Outcome_ID);
                        if (item != null)
                        {
                            string outcomeValue = item.Value?.ToString() ?? string.Empty;
                            // Any value containing "pass", in any case, counts as passed.
                            // Everything else, including an empty value, counts as failed. The
                            // match depends on the current culture.
                            if (outcomeValue.Contains("pass", System.StringComparison.CurrentCultureIgnoreCase))
                            {
                                this.StepType = NextStepType.TestPassed;
                            }
                            else
                            {
                                this.StepType = NextStepType.TestFailed;
                            }
                        }
                        else
                        {
                            this.StepType = NextStepTypeClass.ParseString(outcome);
                        }
                    }
                    else
                    {
                        this.StepType = NextStepTypeClass.ParseString(outcome);
                    }
                }
                else
                {
                    this.StepType = NextStepTypeClass.ParseString(outcome);
                }
            }
            else if (NodeName.Equals("DiagnosticProcedureOutcome_ID"))
            {
                // get the procedure outcome id.
                string outcome = reader.ReadTextNodeValue(NodeName) ?? string.Empty;

                if (reader.Parameters != null && reader.Parameters.Length > 0)
                {
                    IDs.DiagProcIDs ids = reader.Parameters[0] as IDs.DiagProcIDs;
                    if (ids != null)
                    {
                        // Outcome_ID changes only when Parameters[0] is a DiagProcIDs. Otherwise
                        // it keeps its prior value.
                        this.Outcome_ID = ids.SortedOutcomeIDs.FindorAddID(outcome);
                    }
                }

                // Decided from the outcome text itself, so empty or unrecognised text yields
                // TestFailed.
                if (outcome.Contains("pass", System.StringComparison.CurrentCultureIgnoreCase))
                {
                    this.StepType = NextStepType.TestPassed;
                }
                else
                {
                    this.StepType = NextStepType.TestFailed;
                }

            }
            else if (NodeName.Equals("DiagnosticStep_ID"))
            {
                // Maps the step text through the shared static ProcIDs table, not through
                // reader.Parameters.
                this.DiagnosticStep_ID = IDs.DiagProcIDs.ProcIDs.SortedStepIDs.FindorAddID(reader.ReadTextNodeValue(NodeName) ?? string.Empty);
            }
            else
            {
                rv = false;
            }

            return rv;
        }
    }
}
