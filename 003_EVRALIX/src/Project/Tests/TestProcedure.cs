/*
 * Models one test procedure and moves it between three forms: a versioned binary project stream
 * through Read and Write, XML elements taken one at a time by Import, and XML written by WriteXml.
 * The external ID is kept three ways, as an int, a string and a hash of the string. The type is
 * split into TestType and ComplexTextType, which are joined with a bar in the single XML "Type"
 * element. Read must consume fields in exactly the order Write emits them.
 */
using EVRALIX.Project.IDs;
using EVRALIX.Project.Tests.Implement;
using EVRALIX.Project.Types;
using EVRALIX.Serialization;
using EVRALIX.Xml;
using System.Xml;

namespace EVRALIX.Project.Tests
{
    public class TestProcedure : IDSISerializer, IID, IXmlReader
    {
        /// <summary>
        /// Written first by Write; Read compares the stored number against 101 to 104 to skip
        /// fields that older streams do not contain.
        /// </summary>
        private static readonly short FILEVER = 104;

        public TestProcedure()
        {
            Initialize();
        }

        /// <summary>
        /// Create test procedures for intentional duplicates.
        /// </summary>
        /// <param name="procedureInit"></param>
        public TestProcedure(bool procedureInit)
        {
            // Unlike Initialize, this leaves ID, Name, Description, both types, Version and
            // Parameters at their declared or default values, and it also clears ReverseIsolation.
            Ext_ID = 0;
            String_Ext_ID = "0";
            Ext_ID_Hash = String_Ext_ID.GetHashCode();
            Context = "";
            ExecutionEnvironment = "";
            Locator = "";
            Outcomes = new TestOutcomeCollection();
            Implementation = new Implementation();
            ReverseIsolation = false;
            Prompt = string.Empty;
        }

        /// <summary>
        /// Resets every field except ReverseIsolation, replacing the outcome, parameter and
        /// implementation objects with new ones rather than clearing them.
        /// </summary>
        public void Initialize()
        {
            ID = 0;
            Ext_ID = 0;
            String_Ext_ID = "0";
            Ext_ID_Hash = String_Ext_ID.GetHashCode();
            Context = "";
            Name = "";
            Description = "";
            TestType = TestType.Unspecified;
            ComplexTextType = TestType.Unspecified;
            // Version may stay null; WriteXml then writes no Version element.
            Version = null;
            ExecutionEnvironment = "";
            Locator = "";
            Outcomes = new TestOutcomeCollection();
            Parameters = [];
            Implementation = new Implementation();
            Prompt = string.Empty;
        }

        /// <summary>
        /// Unique identifier.
        /// Set when adding/loading procedure to/from project file.
        /// </summary>
        public virtual int ID
        {
            get;
            set;
        }

        public int Ext_ID
        {
            get;
            set;
        }
        public string String_Ext_ID
        {
            get;
            set;
        } = string.Empty;

        /// <summary>
        /// This is the hash of String_Ext_ID. Both constructors, Initialize, Read and Import
        /// refresh it whenever they set the string, but a direct assignment to String_Ext_ID does
        /// not.
        /// </summary>
        public int Ext_ID_Hash
        {
            get;
            set;
        }

        /// <summary>
        /// Context in which the test is being executed (e.g., pre-op, in-op, post-op).
        /// </summary>
        public string Context
        {
            get;
            set;
        } = string.Empty;

        /// <summary>
        /// A brief summary describing the purpose of the test procedure.  For example, "Self Test Verification".
        /// </summary>
        public virtual string Name
        {
            get;
            set;
        } = string.Empty;

        /// <summary>
        /// Description of the test procedure.
        /// </summary>
        public virtual string Description
        {
            get;
            set;
        } = string.Empty;

        /// <summary>
        /// Specifies the test type, according to TestType enumeration.
        /// </summary>
        public virtual TestType TestType
        {
            get;
            set;
        }

        public virtual TestType TreeTestType
        {
            get
            {
                // Group and Hierarchical return the second type from the bar form. For example,
                // Group with ComplexTextType Probe yields Probe, while plain Probe yields Probe.
                if (TestType == TestType.Group ||
                   TestType == TestType.Hierarchical)
                    return ComplexTextType;
                return TestType;
            }
        }

        /// <summary>
        /// Holds the type written after the bar in the XML "Type" element; Unspecified means there
        /// is none.
        /// </summary>
        public virtual TestType ComplexTextType
        {
            get;
            set;
        }

        /// <summary>
        /// Prompt to user (for Manual Operator Action test procedures).
        /// </summary>
        public string Prompt
        {
            get;
            set;
        } = string.Empty;

        /// <summary>
        /// Environment under which the instrument is operating while running the test procedure (e.g., test executive environment).
        /// </summary>
        public string ExecutionEnvironment
        {
            get;
            set;
        } = string.Empty;

        /// <summary>
        /// Provides a means of locating an identified test or test step.
        /// </summary>
        public string Locator
        {
            get;
            set;
        } = string.Empty;

        public virtual DiagMLVersion Version
        {
            get;
            set;
        }

        /// <summary>
        /// Pass/fail criteria that is applicable to all parameters specified for the test procedure.  If there is no qualification here, then the parameter qualification is used.
        /// </summary>
        public virtual TestOutcomeCollection Outcomes
        {
            get;
            set;
        } = [];

        public virtual List<Parameter> Parameters
        {
            get;
            set;
        } = [];

        /// <summary>
        /// Implementation options for the test procedure.
        /// </summary>
        public virtual Implementation Implementation
        {
            get;
            set;
        } = new Implementation();

        public bool IsMultiOutcomeTest
        {
            get
            {
                if (Outcomes == null) return false;
                // Counts outcomes that are not pass. One pass and two fail outcomes give 2, so the
                // procedure is multi-outcome; a single non-pass outcome does not make it one.
                int nCount = 0;
                foreach (TestOutcome Outcome in Outcomes)
                {
                    if (!Outcome.IsPass)
                    {
                        nCount++;
                    }
                }
                return nCount > 1;
            }
        }

        public bool ReverseIsolation
        {
            get;
            set;
        }

        //when adding fields update Write() and Read()
        //Make sure Read is robust in face of missing fields
        /// <summary>
        /// Read an object of this class from a stream.
        /// </summary>
        /// <param name="reader">The reader.</param>
        public void Read(ProjectReader reader)
        {
            //when adding fields: be robust in face of missing fields (possibly from older file versions)
            short filever = reader.ReadInt16();
            // Fields up to Parameters exist in every version and must stay in this order to match
            // Write.
            ID = reader.ReadInt32();
            Ext_ID = reader.ReadInt32();
            // This is the default string form for streams older than 101, and it is overwritten
            // below when the stream carries its own string.
            String_Ext_ID = Ext_ID.ToString();

            Context = reader.ReadString();
            Name = reader.ReadString();
            Description = reader.ReadString();
            TestType = (TestType)reader.ReadByte();
            ComplexTextType = (TestType)reader.ReadByte();
            Version = reader.ReadObject<DiagMLVersion>();
            ExecutionEnvironment = reader.ReadString();
            Locator = reader.ReadString();
            // Outcomes and Parameters are read into the existing collections rather than replaced.
            Outcomes.ReadOld(reader);
            reader.ReadList(Parameters);
            if (filever >= 101)
            {
                String_Ext_ID = reader.ReadString();
            }
            // string.GetHashCode is not stable across processes in .NET, so the hash is not
            // stored. It is recomputed after the optional string read so that it matches the final
            // String_Ext_ID.
            Ext_ID_Hash = String_Ext_ID.GetHashCode();
            if (filever >= 102)
            {
                // Implementation data is present from version 102 on and is read into the existing
                // instance.
                reader.ReadClassData<Implementation>(Implementation);
            }
            if (filever >= 103)
            {
                ReverseIsolation = reader.ReadBoolean();
            }
            if (filever >= 104)
            {
                Prompt = reader.ReadString();
            }
        }
        public int Write(ProjectWriter writer)
        {
            //when adding fields update Read()

            writer.Write(FILEVER);
            // Every field that Read knows is written unconditionally, so the output always has the
            // version 104 layout.
            writer.Write(ID);
            writer.Write(Ext_ID);
            int nBytes = writer.WriteString(Context);
            nBytes += writer.WriteString(Name);
            nBytes += writer.WriteString(Description);
            writer.Write((byte)TestType);
            writer.Write((byte)ComplexTextType);
            nBytes += writer.WriteObject(Version);
            nBytes += writer.WriteString(ExecutionEnvironment);
            nBytes += writer.WriteString(Locator);
            nBytes += Outcomes.WriteOld(writer);
            nBytes += writer.WriteList(Parameters);
            nBytes += writer.WriteString(String_Ext_ID);
            nBytes += writer.WriteObject(Implementation);
            writer.Write(ReverseIsolation);
            nBytes += writer.WriteString(Prompt);
            // 13 is 2 + 4 + 4 + 1 + 1 + 1, covering the version short, the two ints, the two type
            // bytes and the boolean written directly; everything else comes from the sizes the
            // helpers return.
            return 13 + nBytes;
        }

        /// <summary>
        /// Converts the test procedure to string
        /// </summary>
        /// <returns>Name</returns>
        public override string ToString()
        {
            return Name;
        }

        bool IXmlReader.Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("TestProcedure_ID"))
            {
                // The ID text is mapped through the main loader's sorted ID table, and ID becomes
                // the int it returns; with no main loader, ID is 0.
                ID = ProjectLoader.MainLoader?.SortedTestProcedureIDs.FindorAddID(reader.ReadTextNodeValue(NodeName) ?? string.Empty) ?? 0;
            }
            else if (NodeName.Equals("TestProcedure_Ext_ID"))
            {
                // Ext_ID changes only when the text parses as an int, so a non-numeric ID keeps
                // the earlier Ext_ID while the string and the hash follow the text.
                String_Ext_ID = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
                Ext_ID_Hash = String_Ext_ID.GetHashCode();
                if (int.TryParse(String_Ext_ID, out int value))
                    Ext_ID = value;
            }
            else if (NodeName.Equals("Context"))
            {
                Context = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("Name"))
            {
                Name = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("Description"))
            {
                // Description and Prompt keep their whitespace, unlike the other text fields.
                Description = reader.ReadTextNodeValueWithWhiteSpace(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("Prompt"))
            {
                Prompt = reader.ReadTextNodeValueWithWhiteSpace(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("Type"))
            {
                string typeString = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
                // "Group|Probe" sets Group and Probe, and "Group|" sets only Group. Without a bar,
                // only TestType is set; in both of these cases ComplexTextType keeps its earlier
                // value.
                if (typeString.Contains('|'))
                {
                    int BarPos = typeString.IndexOf('|');
                    if (BarPos >= 0)
                    {
                        TestType = TestTypeClass.ParseString(typeString.Substring(0, BarPos));
                        if (typeString.Length > BarPos + 1)
                            ComplexTextType = TestTypeClass.ParseString(typeString.Substring(BarPos + 1));
                    }
                }
                else
                {
                    TestType = TestTypeClass.ParseString(typeString);
                }
            }
            else if (NodeName.Equals("Version"))
            {
                Version = reader.ReadClassData<DiagMLVersion>(NodeName);
            }
            else if (NodeName.Equals("ExecutionEnvironment"))
            {
                ExecutionEnvironment = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("Locator"))
            {
                Locator = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("Outcome"))
            {
                // Each Outcome or Parameter element appends one item, so repeated elements build
                // up the lists.
                Outcomes.Add(reader.ReadClassData<TestOutcome>(NodeName));
            }
            else if (NodeName.Equals("Parameter"))
            {
                Parameters.Add(reader.ReadClassData<Parameter>(NodeName));
            }
            else if (NodeName.Equals("Implementation"))
            {
                // Implementation is filled in place rather than replaced.
                reader.ReadObjectData(Implementation, NodeName);
            }
            else if (NodeName.Equals("ReverseIsolation"))
            {
                ReverseIsolation = reader.ReadBooleanNodeValue(NodeName);
            }
            else
            {
                // Returning false reports that this element name is not handled here.
                return false;
            }
            return true;
        }

        public void WriteXml(XmlWriter writer, string localName)
        {
            writer.WriteStartElement(localName);

            writer.WriteElementString("TestProcedure_ID", ID.ToString());
            writer.WriteElementString("TestProcedure_Ext_ID", String_Ext_ID);
            writer.WriteElementString("Context", Context);
            writer.WriteElementString("Name", Name);
            writer.WriteElementString("Description", Description);
            writer.WriteElementString("Prompt", Prompt);
            // The bar form is written only when ComplexTextType is set, which mirrors the split in
            // Import.
            if (ComplexTextType != TestType.Unspecified)
                writer.WriteElementString("Type", $"{TestType.ToXmlString()}|{ComplexTextType.ToXmlString()}");
            else
                writer.WriteElementString("Type", TestType.ToXmlString());

            Version?.WriteXml(writer, "Version", false);

            writer.WriteElementString("ExecutionEnvironment", ExecutionEnvironment);
            writer.WriteElementString("Locator", Locator);
            Outcomes.WriteXml(writer);

            foreach (Parameter param in Parameters)
            {
                param.WriteXml(writer, "Parameter");
            }

            Implementation.WriteXml(writer);
            // Lowercasing writes "true" or "false", the XML boolean spellings.
            writer.WriteElementString("ReverseIsolation", ReverseIsolation.ToString().ToLower());

            writer.WriteEndElement();
        }
    }
}
