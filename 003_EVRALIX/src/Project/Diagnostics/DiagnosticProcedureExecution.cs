using EVRALIX.Project.IDs;
using EVRALIX.Project.Types;
using EVRALIX.Serialization;
using EVRALIX.Xml;

namespace EVRALIX.Project.Diagnostics
{
	/// <summary>
	/// This class represents DiagnosticStep Execution entity.
	/// </summary>	
	public class DiagnosticProcedureExecution : StepExecution, IDSISerializer, IXmlReader
	{
        /// <summary>
        /// Reports EVRALIX.Project.Diagnostics.ExecutionType.DiagnosticProcedure.
        /// </summary>
        public override ExecutionType ExecutionType => ExecutionType.DiagnosticProcedure;

		#region Properties

		/// <summary>
		/// This property identifies the called diagnostic procedure for this diagnostic step
		/// </summary>
		public DiagnosticProcedure? Procedure { get; set; }

		/// <summary>
		/// This is the list of messages to be displayed when a user steps into the Diagnostic Procedure
		/// </summary>
		public List<Message> Messages { get; set; } = new List<Message>();

		/// <summary>
		/// These are the next steps assigned to this diagnostic procedure, stored in sequence order.
		/// </summary>
		public List<NextTestStep> NextSteps { get; set; } = new List<NextTestStep>();

		/// <summary>
		/// This is the format version written first. Readers check it against 201 to decide whether
		/// a test ID follows.
		/// </summary>
		private static readonly short FILEVER = 201;

		#endregion

		#region Public/Internal methods

		public override int TestID { get; set; } = -1;




		/// <summary>
		/// Constructor
		/// </summary>
		public DiagnosticProcedureExecution()
            : base()
        {
		}

		/// <summary>
		/// Clears the messages and next steps held by this object.
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing)
        {
			if (disposing)
			{
				this.Messages.Clear();
				this.NextSteps.Clear();
			}
		}

        /// <summary>
        /// Read the object data from the specified ProjectReader.
        /// </summary>
        /// <param name="reader"></param>
        public void Read(ProjectReader reader)
		{
			// Fields are read in the same order Write emits them. Files older than version 201
			// have no test ID, so TestID keeps its default of -1.
			short tempVER = reader.ReadInt16();
			reader.ReadList(this.Messages);
			ID = reader.ReadInt32();
			int stepCount = reader.ReadInt32();
			for (int i = 0; i < stepCount; i++)
			{
				// A null object read from the file is skipped, so NextSteps may end up shorter
				// than the stored count.
				NextTestStep? nextTestStep = reader.ReadObject<NextTestStep>();
				if (nextTestStep != null)
					this.NextSteps.Add(nextTestStep);
			}
			if (tempVER >= 201)
			{
				TestID = reader.ReadInt32();
			}
		}

        /// <summary>
        /// Writes the object to the ProjectWriter.  Each implementation writes the object identifier followed by the object data..
        /// </summary>
        /// <param name="writer">ProjectWriter used to write the project to file.</param>
        /// <returns></returns>
        public int Write(ProjectWriter writer)
		{
			writer.Write(DiagnosticProcedureExecution.FILEVER);
			int bytesWritten = writer.WriteList(this.Messages);
			writer.Write(ID);
			int stepCount = this.NextSteps.Count;
			writer.Write(stepCount);
			for (int i = 0; i < stepCount; i++)
			{
				bytesWritten += writer.WriteObject(this.NextSteps[i]);
			}
			// V201 additions
			writer.Write(TestID);
			// The 10 covers the fixed fields written directly: a 2-byte version plus three 4-byte
			// integers would be 14, so this total does not count every direct field.
			return 10 + bytesWritten;
		}



        bool IXmlReader.Import(MlReader reader, string NodeName)
		{
            if (NodeName.Equals("Message"))
            {
                this.Messages.Add(reader.ReadClassData<Message>(NodeName));
            }
            else if (NodeName.Equals("DiagnosticProcedure_ID"))
            {
                DiagStratIDs? ids = DiagStratIDs.StratIDs;
                // An unresolved ID table gives 0. The procedure ID has to be read before any
                // NextStep node, because each next step resolves against the IDs of this
                // procedure.
                this.ID = ids != null ? ids.GetDiagProcID(reader.ReadTextNodeValue(NodeName) ?? string.Empty) : 0;
            }
            else if (NodeName.Equals("NextStep"))
            {
                DiagProcIDs? diagProcIDs = DiagStratIDs.StratIDs?.DiagnosticProcedureIDs.Find((DiagProcIDs p) => p.Int_ID == this.ID);
                reader.Parameters = [diagProcIDs];
                var nts = reader.ReadClassData<NextTestStep>(NodeName);
                this.NextSteps.Add(nts);
            }
            else if (NodeName.Equals("Test_ID"))
            {
                TestID = reader.ReadIntNodeValue(NodeName);
            }
            else
            {
                // Returning false tells the caller this node was not handled here.
                return false;
            }
            return true;
		}

        #endregion
    }
}
