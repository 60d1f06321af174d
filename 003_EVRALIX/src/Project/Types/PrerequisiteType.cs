/*
 * Represents a group of prerequisites: an ordered list of child elements, which may be test or
 * coverage prerequisites or further nested groups, and a parallel list of operators that join
 * them. Binary Read and Write use a version, then an element count with each element prefixed by
 * its type byte, then an operator count with one byte per operator. On the XML side, output
 * interleaves elements and operators, while Import appends each child node to whichever list
 * matches its name. Nested groups recurse through these same methods.
 */
using EVRALIX.Serialization;
using EVRALIX.Xml;
using EVRALIX.Project.Types.Prerequisites;
using System;
using System.Collections.Generic;
using System.Xml;

namespace EVRALIX.Project.Types
{
    /// <summary>
    /// Prerequisite Block
    /// </summary>
    public class PrerequisiteType : AbstractPrerequisiteElement, IDSISerializer, IXmlReader
    {
        private static readonly Int16 FILEVER = 100;

        public override PrerequisiteElementType ElementType => PrerequisiteElementType.PrerequisiteGroup;

        /// <summary>
        /// Order matters here: operators are written by index alongside these elements. Both lists
        /// start empty and are only appended to by Read and Import.
        /// </summary>
        public List<AbstractPrerequisiteElement> Prerequisites = new List<AbstractPrerequisiteElement>();
        public List<PrerequisiteOperator> Operators { get; private set; } = new List<PrerequisiteOperator>();

        /// <summary>
        /// Constructor
        /// </summary>
        public PrerequisiteType() : base()
        {

        }

        /// <summary>
        /// Read
        /// </summary>
        /// <param name="reader">ProjectReader</param>
        public override void Read(ProjectReader reader)
        {
            Int16 fileVersion = reader.ReadInt16();
            Int32 NElements = reader.ReadInt32();
            for(int i = 0; i < NElements; ++i)
            {
                // The type byte selects the concrete class; None and any unmatched value read no
                // payload and add nothing, so only the byte is consumed.
                PrerequisiteElementType type = (PrerequisiteElementType)reader.ReadByte();
                AbstractPrerequisiteElement? element = null;
                switch(type)
                {
                    case PrerequisiteElementType.None:
                        element = null;
                        break;
                    case PrerequisiteElementType.TestPrequisite:
                        element = reader.ReadObject<TestPrerequisiteType>();
                        break;
                    case PrerequisiteElementType.CoveragePrequiste:
                        element = reader.ReadObject<CoveragePrerequisite>();
                        break;
                    case PrerequisiteElementType.PrerequisiteGroup:
                        // A nested group recurses into this same Read.
                        element = reader.ReadObject<PrerequisiteType>();
                        break;
                }
                if(element != null)
                    Prerequisites.Add(element);
            }
            // Operators follow all elements in the stream and are stored as single bytes cast to
            // PrerequisiteOperator.
            Int32 nOperators = reader.ReadInt32();
            for(int i=0;i<nOperators; ++i)
            {
                PrerequisiteOperator op = (PrerequisiteOperator)reader.ReadByte();
                Operators.Add(op);
            }
        }

        /// <summary>
        /// Write
        /// </summary>
        /// <param name="writer">ProjectWriter</param>
        public override int Write(ProjectWriter writer)
        {
            int result = 0;
            writer.Write(FILEVER);
            int Elements = Prerequisites.Count;
            int nOperators = Operators.Count;
            writer.Write(Elements);
            for(int i=0;i<Elements;++i)
            {
                writer.Write((byte)Prerequisites[i].ElementType);
                result += Prerequisites[i].Write(writer);
            }
            result += Elements;
            nOperators = Operators.Count;
            writer.Write(nOperators);
            for (int i=0;i<nOperators;++i)
                writer.Write((byte)Operators[i]);
            result += nOperators;
            // The constant 10 covers the version and the two counts (2 + 4 + 4 at their binary
            // sizes). result adds one per element type byte, each element's own count and one per
            // operator byte. For example, two elements reporting 5 each and one operator give 10 +
            // 10 + 2 + 1 = 23.
            return 10 + result;
        }

        public override bool Import(MlReader reader, string NodeName)
        {
            if(NodeName.Equals("TestPrerequisite"))
            {
                TestPrerequisiteType? element = reader.ReadClassData<TestPrerequisiteType>(NodeName);
                if(element != null)
                    Prerequisites.Add(element);
                return true;
            }
            if(NodeName.Equals("CoveragePrerequisite"))
            {
                CoveragePrerequisite? element = reader.ReadClassData<CoveragePrerequisite>(NodeName);
                if(element != null)
                    Prerequisites.Add(element);
                return true;
            }
            if(NodeName.Equals("PrerequisiteGroup"))
            {
                PrerequisiteType? element = reader.ReadClassData<PrerequisiteType>(NodeName);
                if(element != null)
                    Prerequisites.Add(element);
                return true;
            }
            if(NodeName.Equals("Operator"))
            {
                // An operator text that TryParseDiagMLString rejects is skipped, yet the node
                // still counts as handled.
                if(PrerequisiteOperatorClass.TryParseDiagMLString(reader.ReadTextNodeValue(NodeName) ?? string.Empty, out PrerequisiteOperator op))
                    Operators.Add(op);
                return true;
            }
            // Node names other than the three element kinds and Operator are reported as not
            // handled.
            return false;
        }

        public override void WriteXml(XmlWriter writer, string localName)
        {
            writer.WriteStartElement(localName);
            int Elements = Prerequisites.Count;
            int nOperators = Operators.Count;
            // The loop runs to the larger of the two counts, writing each element followed by the
            // operator at the same index; indexes past the end of either list are skipped.
            for(int i=0, j=0; i < Elements || j<nOperators; ++i, ++j)
            {
                if(i < Elements)
                {
                    switch(Prerequisites[i].ElementType)
                    {
                        // A None element produces no XML node, so it is dropped from the output
                        // while the operator at its index is still written.
                        case PrerequisiteElementType.None:
                            break;
                        case PrerequisiteElementType.TestPrequisite:
                            Prerequisites[i].WriteXml(writer, "TestPrerequisite");
                            break;
                        case PrerequisiteElementType.CoveragePrequiste:
                            Prerequisites[i].WriteXml(writer, "CoveragePrerequisite");
                            break;
                        case PrerequisiteElementType.PrerequisiteGroup:
                            Prerequisites[i].WriteXml(writer, "PrerequisiteGroup");
                            break;
                    }
                }
                if(j < nOperators)
                    writer.WriteElementString("Operator", Operators[j].ToDiagMLString());
            }
            writer.WriteEndElement();
        }
    }
}
