/*
 * Holds one test prerequisite and moves it between a binary project stream and XML. The
 * prerequisite is a test group ID plus the status, scope and condition it requires. The
 * constructor calls Initialize, so a new instance starts with group 0, Passed, AllTests and
 * Always. Read and Write must keep the same field order: a 16-bit version, the 32-bit group ID,
 * then three single bytes. Import is called once per child node name, and WriteXml emits those
 * same four child names.
 */
using System;
using System.Xml;
using EVRALIX.Serialization;
using EVRALIX.Xml;
using EVRALIX.Project.Types.Prerequisites;

namespace EVRALIX.Project.Types
{
    /// <summary>
    /// Implements the TestPrerequisiteType class.
    /// </summary>
    public class TestPrerequisiteType : AbstractPrerequisiteElement, IDSISerializer, IXmlReader
    {
        #region Public Constructors

        /// <summary>
        /// Constructor for TestPrerequisiteType
        /// </summary>
        public TestPrerequisiteType() : base()
        {
            Initialize();

            return;
        }
        #endregion
        #region Public Methods

        /// <summary>
        /// Initialize the class
        /// </summary>
        public virtual void Initialize()
        {
            // These defaults remain after Import when a node is absent or its text fails to parse.
            TestGroup_ID = 0;
            Status = PrequisiteStatus.Passed;
            Scope = PrequisiteScope.AllTests;
            Condition = PrequisiteCondition.Always;

            return;
        }

        /// <summary>
        /// Read from stream
        /// </summary>
        /// <param name="reader"></param>
        /// <returns></returns>
        public override void Read(ProjectReader reader)
        {
            // The version is consumed first so the following reads line up with the layout Write
            // produces: group ID, then status, scope and condition as one byte each.
            Int16 FileVersion = reader.ReadInt16();
            TestGroup_ID = reader.ReadInt32();
            Status = (PrequisiteStatus)reader.ReadByte();
            Scope = (PrequisiteScope)reader.ReadByte();
            Condition = (PrequisiteCondition)reader.ReadByte();

            return;
        }

        /// <summary>
        /// Write to stream
        /// </summary>
        /// <param name="writer"></param>
        /// <returns></returns>
        public override int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            writer.Write(TestGroup_ID);
            writer.Write((Byte)Status);
            writer.Write((Byte)Scope);
            writer.Write((Byte)Condition);
            // 9 is the record length: 2 for the Int16 version, 4 for the Int32 group ID, and 1 for
            // each of the three enum bytes.
            return 9;
        }

        /// <summary>
        /// Read from XML
        /// </summary>
        /// <param name="reader"></param>
        /// <returns></returns>
        public override bool Import(MlReader reader, String NodeName)
        {
            // Node names are matched case-sensitively; an unrecognised name returns false to
            // signal the node was not consumed, while a recognised one returns true even if its
            // value failed to parse.
            if (NodeName.Equals("TestGroup_ID"))
            {
                //We have the GroupName, but we need to find the ID
                TestGroup_ID = ProjectLoader.MainLoader?.GetTestGroupID(reader.ReadTextNodeValue(NodeName) ?? String.Empty) ?? 0;
            }
            else if (NodeName.Equals("Status"))
            {
                PrequisiteStatus NewStatus;
                // Missing text is parsed as an empty string; if parsing fails, the current Status,
                // for example the default Passed, is kept.
                if (PrequisiteStatusClass.TryParseDiagMLString(reader.ReadTextNodeValue(NodeName) ?? String.Empty, out NewStatus)) Status = NewStatus;
            }
            else if (NodeName.Equals("Scope"))
            {
                PrequisiteScope NewScope;
                if (PrequisiteScopeClass.TryParseDiagMLString(reader.ReadTextNodeValue(NodeName) ?? String.Empty, out NewScope)) Scope = NewScope;
            }
            else if (NodeName.Equals("Condition"))
            {
                PrequisiteCondition NewCondition;
                if (PrerequisiteConditionClass.TryParseDiagMLString(reader.ReadTextNodeValue(NodeName) ?? String.Empty, out NewCondition)) Condition = NewCondition;
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Write to XML
        /// </summary>
        /// <param name="writer"></param>
        /// <returns></returns>
        public override void WriteXml(XmlWriter writer, String localName)
        {
            writer.WriteStartElement(localName);

            // The numeric ID is written as text, whereas Import hands this node's text to
            // GetTestGroupID and stores 0 when no main loader is set or the lookup yields null.
            writer.WriteElementString("TestGroup_ID", TestGroup_ID.ToString());
            writer.WriteElementString("Status", Status.ToDiagMLString());
            writer.WriteElementString("Scope", Scope.ToDiagMLString());
            writer.WriteElementString("Condition", Condition.ToDiagMLString());

            writer.WriteEndElement();
        }
        #endregion
        #region Properties and members

        /// <summary>
        /// Version stamp written at the head of every binary record by Write.
        /// </summary>
        private static readonly Int16 FILEVER = 100;

        /// <summary>
        /// The element type
        /// </summary>
        public override PrerequisiteElementType ElementType => PrerequisiteElementType.TestPrequisite;

        /// <summary>
        /// The group ID
        /// </summary>
        public Int32 TestGroup_ID { get; set; }
        /// <summary>
        /// The status
        /// </summary>
        public PrequisiteStatus Status { get; set; }
        /// <summary>
        /// The scope
        /// </summary>
        public PrequisiteScope Scope { get; set; }
        /// <summary>
        /// The Condition
        /// </summary>
        public PrequisiteCondition Condition { get; set; }

        #endregion
    }
}
