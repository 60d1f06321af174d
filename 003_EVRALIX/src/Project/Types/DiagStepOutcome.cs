/*
 * Holds one outcome of a diagnostic step (an ID, a name, an optional value, a description and an
 * interpretation ID) and moves it between the binary project file and XML. Read and Write must
 * walk the fields in the same order: version, ID, name, then a presence flag with a type byte and
 * value object, then description and interpretation ID. XML import runs through IXmlReader.Import
 * once per child node. Import hands the Value node to ImportValue, which picks the concrete value
 * class from the child element name.
 */
using EVRALIX.Serialization;
using EVRALIX.Xml;
using System;
using System.IO;

namespace EVRALIX.Project.Types
{
    internal class DiagStepOutcome : IDSISerializer, IXmlReader
    {
        /// <summary>
        /// Outcome_ID : link into general ID list
        /// </summary>
        public int ID { get; set; } = 0;
        /// <summary>
        /// Outcome Name
        /// </summary>
        public string Name { get; set; } = string.Empty;
        /// <summary>
        /// Step Outcome Value
        /// </summary>
        public Value? Value { get; set; }
        /// <summary>
        /// Additional Description
        /// </summary>
        public string Description { get; set; } = string.Empty;
        /// <summary>
        /// Interpretation ID
        /// </summary>
        public int Interpretation_ID { get; set; } = 0;
        /// <summary>
        /// Message passed to the reader when the contents of the Value node fail to import.
        /// </summary>
        internal readonly string Error_ValueError = "Error - DiagStepOutcome Value Read Error";

        #region Constructor 

        /// <summary>
        /// Default Constructor
        /// </summary>
        public DiagStepOutcome()
        {

        }

        #endregion

        #region File I/O

        private static readonly short FILEVER = 100;

        /// <summary>
        /// Read From Project File
        /// </summary>
        /// <param name="reader"></param>
        public void Read(ProjectReader reader)
        {
            // The stored version is read and discarded, so every stored layout is read the same
            // way.
            reader.ReadInt16();       // File Version
            ID = reader.ReadInt32();
            Name = reader.ReadString();
            // A false flag means no value was stored, and nothing else for the value follows it.
            if (reader.ReadBoolean())
            {
                // Any type byte other than Primitive is read as a CustomValue.
                if (reader.ReadByte() == (byte)ValueType.Primitive)
                {
                    Value = reader.ReadObject<PrimitiveValue>();
                }
                else
                {
                    Value = reader.ReadObject<CustomValue>();
                }
            }
            else
            {
                Value = null;
            }
            Description = reader.ReadString();
            Interpretation_ID = reader.ReadInt32();
        }
        /// <summary>
        /// Write To Project File
        /// </summary>
        /// <param name="writer"></param>
        /// <returns></returns>
        public int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            writer.Write(ID);
            int Size = writer.WriteString(Name);
            if (Value != null)
            {
                writer.Write(true);
                // The type byte tells Read which concrete class to rebuild, and it adds one byte
                // to Size.
                writer.Write((byte)Value.ValueType);
                Size++;
                if (Value.ValueType == ValueType.Primitive)
                {
                    Size += writer.WriteObject((PrimitiveValue)Value);
                }
                else
                {
                    Size += writer.WriteObject((CustomValue)Value);
                }
            }
            else
            {
                writer.Write(false);
            }
            Size += writer.WriteString(Description);
            writer.Write(Interpretation_ID);
            // Size holds the bytes reported for the two strings and the value, plus the type byte.
            // The 11 covers the fixed fields: 2 for the version, 4 for ID, 1 for the presence flag
            // and 4 for Interpretation_ID.
            return 11 + Size;
        }

        #endregion

        public override string ToString()
        {
            // Empty when no value is set.
            return Value?.ToString() ?? string.Empty;
        }

        #region Xml Reader

        /// <summary>
        /// Returns true when the node was consumed and false for any node name it does not handle.
        /// </summary>
        bool IXmlReader.Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("Outcome_ID"))            // Outcome ID
            {
                // The outcome text is turned into an ID through the sorted outcome ID list, which
                // adds the text if it is not already listed.
                ID = IDs.DiagProcIDs.ProcIDs.SortedOutcomeIDs.FindorAddID(reader.ReadTextNodeValue(NodeName) ?? string.Empty, null);
            }
            else if (NodeName.Equals("Name"))          // Outcome Name
            {
                Name = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("Value"))            // Expected Outcome Value
            {
                reader.ReadData(ImportValue, NodeName, Error_ValueError);
            }
            else if (NodeName.Equals("Description"))           // Description
            {
                Description = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("Interpretation_ID"))          // ID Of Interpretation of Outcome as PASS/FAIL/ETC
            {
                // Falls back to 0 when there is no main loader.
                Interpretation_ID = ProjectLoader.MainLoader?.GetInterpretationID(reader.ReadTextNodeValue(NodeName) ?? string.Empty) ?? 0;
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Callback given to ReadData for the Value node, where the child element name selects the
        /// value class; an unknown name returns false and leaves Value unchanged.
        /// </summary>
        bool ImportValue(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("PrimitiveValue"))    // Value Primitive Data
            {
                Value = reader.ReadClassData<PrimitiveValue>(NodeName);
            }
            else if (NodeName.Equals("CustomValue"))     // Value Custom Data
            {
                Value = reader.ReadClassData<CustomValue>(NodeName);
            }
            else
            {
                return false;
            }
            return true;
        }
        #endregion

    }
}
