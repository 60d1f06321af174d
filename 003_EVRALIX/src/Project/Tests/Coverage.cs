/*
 * Holds one coverage record: a CoverageType plus three ID lists for outcomes, test functions and
 * failure modes. It is stored in two ways. The binary form goes through Read and Write, whose
 * field order must stay identical. The XML form is filled by Import, which resolves IDs through
 * the main project loader, and the post-processing hook sorts all three lists once every node has
 * been read.
 */
using System;

using EVRALIX.Xml;
using EVRALIX.Collections;
using EVRALIX.Serialization;

namespace EVRALIX.Project.Tests
{
    public class Coverage : IDSISerializer, IXmlReader, IXmlReaderPostProcessing
    {
        /// <summary>
        /// Written ahead of the fields as a version marker; Read reads it and discards it.
        /// </summary>
        static readonly short FILEVER = 100;

        #region Properties
        public CoverageType CoverageType { get; set; }

        SortedIntList _outcome_IDs = new SortedIntList();
        public SortedIntList Outcome_IDs
        {
            get { return _outcome_IDs; }
            set { _outcome_IDs = value; }
        }

        SortedIntList _testFunction_IDs = new SortedIntList();
        public SortedIntList TestFunction_IDs
        {
            get { return _testFunction_IDs; }
            set { _testFunction_IDs = value; }
        }

        SortedIntList _testFailureMode_IDs = new SortedIntList();
        public SortedIntList TestFailureMode_IDs
        {
            get { return _testFailureMode_IDs; }
            set { _testFailureMode_IDs = value; }
        }
        #endregion

        #region Constructors
        public Coverage()
            : base()
        {
        }
        #endregion

        #region Methods
        public void Read(ProjectReader reader)
        {
            // The version marker is skipped. The reads that follow must mirror Write's order
            // exactly: outcome list, type byte, function list, failure mode list.
            _ = reader.ReadInt16();

            _outcome_IDs = reader.ReadSortedIntList();
            CoverageType = (CoverageType)reader.ReadByte();
            _testFunction_IDs = reader.ReadSortedIntList();
            _testFailureMode_IDs = reader.ReadSortedIntList();
        }

        public int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);

            int size = writer.WriteSortedIntList(_outcome_IDs);

            writer.Write(((byte)CoverageType));
            size += writer.WriteSortedIntList(_testFunction_IDs);
            size += writer.WriteSortedIntList(_testFailureMode_IDs);

            // The 3 counts the two-byte version and the one-byte type; the list sizes come from
            // WriteSortedIntList.
            return 3 + size;
        }

        /// <summary>
        /// For example, a Fail coverage with 3 functions and 2 failure modes gives "Fail Coverage:
        /// Functions 3, Failure Modes 2".
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0} Coverage: Functions {1}, Failure Modes {2}", CoverageType, TestFunction_IDs.Count, TestFailureMode_IDs.Count);
        }

        #endregion

        #region IXmlReader Methods

        internal readonly string Error_Interpretations = "Error - TestInterpretations Read Error";

        bool IXmlReader.Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("TestProcedureOutcome_ID"))
            {
                // Without a main loader the ID cannot be resolved, so the node is reported as
                // handled and nothing is added.
                if (ProjectLoader.MainLoader == null)
                {
                    return true;
                }

                _outcome_IDs.Add(ProjectLoader.MainLoader.GetTestOutcomeID(reader.ReadTextNodeValue(NodeName) ?? string.Empty));
            }
            else if (NodeName.Equals("Interpretation"))
            {
                reader.ReadData(ImportInterpretations, NodeName, Error_Interpretations);
            }
            else if (NodeName.Equals("TestFunction_ID"))
            {
                if (ProjectLoader.MainLoader == null)
                {
                    return true;
                }

                // Appended unsorted; PostProcessing sorts the list after the whole element has
                // been read.
                _testFunction_IDs.AddNonSorted(ProjectLoader.MainLoader.SortedFunctionIDs.FindorAddID(reader.ReadTextNodeValue(NodeName) ?? string.Empty));
            }
            else if (NodeName.Equals("TestFailureMode_ID"))
            {
                if (ProjectLoader.MainLoader == null)
                {
                    return true;
                }

                _testFailureMode_IDs.AddNonSorted(ProjectLoader.MainLoader.SortedFailureModeIDs.FindorAddID(reader.ReadTextNodeValue(NodeName) ?? string.Empty));
            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Handles the children of an Interpretation node. Only Type is understood, and text it
        /// does not recognize becomes Pass through ParseString.
        /// </summary>
        bool ImportInterpretations(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("Type"))
            {
                CoverageType = CoverageTypeClass.ParseString(reader.ReadTextNodeValue(NodeName) ?? string.Empty);
            }
            else
            {
                return false;
            }

            return true;
        }


        void IXmlReaderPostProcessing.ReaderPostProcessing(MlReader reader)
        {
            PostProcessing();
        }

        void PostProcessing()
        {
            _outcome_IDs.Sort();
            _testFunction_IDs.Sort();
            _testFailureMode_IDs.Sort();
        }
        #endregion

        public override int GetHashCode()
        {
            // Only the function and failure mode lists feed the hash, so coverages that differ
            // only in outcomes or type hash alike.
            return 252 + _testFunction_IDs.GetListHash() + 390 + _testFailureMode_IDs.GetListHash();
        }
    }
}
