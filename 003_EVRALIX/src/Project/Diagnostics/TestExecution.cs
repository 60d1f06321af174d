using EVRALIX.Project.IDs;
using EVRALIX.Project.Types;
using EVRALIX.Serialization;
using EVRALIX.Xml;

namespace EVRALIX.Project.Diagnostics
{
    /// <summary>
    /// The execution of a diagnostic step that runs a test: the test, its operations, and the step
    /// taken when it passes or fails.
    /// </summary>
    public class TestExecution : StepExecution, IDSISerializer, IXmlReader
    {
        public override ExecutionType ExecutionType => ExecutionType.Test;

        static readonly short FILEVER = 100;

        /// <summary>
        /// The execution ID is the test's ID (see DiagnosticStep.CreateTestStep).
        /// </summary>
        public override int TestID { get => ID; set => ID = value; }

        /// <summary>
        /// The test run by the step; resolved from TestID after loading.
        /// </summary>
        public Tests.Test? Test { get; set; }

        public List<Message> Messages { get; set; } = new List<Message>();
        public List<StepOperation> Operations { get; set; } = new List<StepOperation>();
        public NextTestStep? PassStep { get; set; }
        public List<NextTestStep> FailSteps { get; set; } = new List<NextTestStep>();

        public TestExecution()
            : base()
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Messages.Clear();
                Operations.Clear();
                FailSteps.Clear();
                PassStep = null;
                Test = null;
            }
        }

        public void Read(ProjectReader reader)
        {
            reader.ReadInt16(); // file version
            ID = reader.ReadInt32();
            TestID = reader.ReadInt32();
            reader.ReadList(Messages);
            reader.ReadList(Operations);
            PassStep = reader.ReadBoolean() ? reader.ReadObject<NextTestStep>() : null;
            reader.ReadList(FailSteps);
        }

        public int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            writer.Write(ID);
            writer.Write(TestID);
            int size = writer.WriteList(Messages);
            size += writer.WriteList(Operations);
            writer.Write(PassStep != null);
            if (PassStep != null)
                size += writer.WriteObject(PassStep);
            size += writer.WriteList(FailSteps);
            // 2 version + 4 ID + 4 test ID + 1 pass-step flag
            return 11 + size;
        }

        bool IXmlReader.Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("Test_ID"))
            {
                // Text IDs map to integers through the loader, as Test.Import does.
                ID = TestID = ProjectLoader.MainLoader?.SortedTestIDs.FindorAddID(reader.ReadTextNodeValue(NodeName) ?? string.Empty, null) ?? 0;
            }
            else if (NodeName.Equals("Message"))
            {
                Messages.Add(reader.ReadClassData<Message>(NodeName));
            }
            else if (NodeName.Equals("Operation"))
            {
                Operations.Add(reader.ReadClassData<StepOperation>(NodeName));
            }
            else if (NodeName.Equals("NextStep"))
            {
                NextTestStep nts = reader.ReadClassData<NextTestStep>(NodeName);
                if (nts.IsPassTest())
                    PassStep = nts;
                else
                    FailSteps.Add(nts);
            }
            else
            {
                return false;
            }
            return true;
        }
    }
}
