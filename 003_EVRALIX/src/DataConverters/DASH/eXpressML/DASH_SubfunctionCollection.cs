/*
 * Keeps the subfunctions of a DASH conversion in one list that is searched by binary search, and
 * in a second index keyed by function name. FindOrAdd searches by step ID and AddSequenceFunction
 * by test ID; both run a lower-bound search and return an existing entry on a match. Otherwise
 * they insert a new subfunction at the found position, register it in the name index, and, when a
 * sequence is given, add a call node to the shapes. Import fills the list while an XML document is
 * read, ReaderPostProcessing then takes the converter from the reader's parameters, and WriteXml
 * emits every subfunction in list order.
 */
using EVRALIX.Collections;
using EVRALIX.Project.Diagnostics;
using EVRALIX.Project.Maintenance;
using EVRALIX.Project.Tests;
using EVRALIX.Project.Types;
using EVRALIX.Utility;
using EVRALIX.Xml;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

namespace EVRALIX.DataConverters.DASH.eXpressML
{
    public class DASH_SubfunctionCollection : IXmlReader, IXmlReaderPostProcessing, IEnumerable<DASH_Subfunction>
    {
        /// <summary>
        /// Primary store. FindByStep and FindOrAdd binary-search it by StepID, so those lookups
        /// find entries only while it stays in ascending StepID order.
        /// </summary>
        private readonly List<DASH_Subfunction> _stepList = [];

        /// <summary>
        /// Name index fed alongside the step list. Every addition goes through its FindOrAdd, so a
        /// second subfunction with an already indexed name is not indexed again.
        /// </summary>
        private DASH_SubfunctionSortedCollection SortedFunctionList { get; set; } = new DASH_SubfunctionSortedCollection();

        /// <summary>
        /// Null after the parameterless constructor until ReaderPostProcessing sets it; FindOrAdd
        /// returns null while it is null.
        /// </summary>
        public DASHConverter2 Converter { get; private set; }

        public int Count => _stepList.Count;

        public DASH_Subfunction this[int index] => _stepList[index];

        public DASH_SubfunctionCollection()
        { }

        public DASH_SubfunctionCollection(DASHConverter2 converter)
        {
            Converter = converter;
        }

        private DASH_SubfunctionCollection(DASH_SubfunctionCollection orig)
        {
            Converter = orig.Converter;

            foreach (DASH_Subfunction sub in orig)
            {
                _stepList.Add(sub.Clone());
                SortedFunctionList.FindOrAdd(sub);
            }

            return;
        }

        /// <summary>
        /// The clone shares the converter and holds the same subfunction instances in both indexes.
        /// </summary>
        public DASH_SubfunctionCollection Clone()
        {
            DASH_SubfunctionCollection clone = new DASH_SubfunctionCollection(Converter);

            foreach (DASH_Subfunction sub in this)
            {
                clone.Add(sub);
            }

            return clone;
        }

        /// <summary>
        /// Inserts the subfunction into the step list in StepID order and into the name index.
        /// </summary>
        internal void Add(DASH_Subfunction subfunction)
        {
            // FindIndex finds the first entry with a larger StepID, so the new subfunction goes
            // after any equal StepIDs and duplicates are not rejected. For example, StepIDs [2, 5,
            // 5, 8] with 5 give index 3, and the list becomes [2, 5, 5, 5, 8]; when no entry is
            // larger, -1 means append.
            int index = _stepList.FindIndex(s => s.StepID > subfunction.StepID);

            if (index < 0)
            {
                _stepList.Add(subfunction);
            }
            else
            {
                _stepList.Insert(index, subfunction);
            }

            _ = SortedFunctionList.FindOrAdd(subfunction);
        }

        public void Clear() => _stepList.Clear();

        /// <summary>
        /// Builds a sequence subfunction first, then looks for an existing entry with the same
        /// TestID; on a match the existing entry is returned and the new one is not stored
        /// anywhere.
        /// </summary>
        public DASH_Subfunction AddSequenceFunction(DASHConverter2 converter, AbstractStep diagnosticStep, DiagnosticProcedure procedure, DASH_Subfunction attachedSequence)
        {
            DASH_Subfunction testFunc = DASH_Subfunction.GetNewSequenceSubfunction(converter, diagnosticStep, procedure, attachedSequence);

            int findID = testFunc.TestID;

            // Binary Search for the correct index
            int lb = 0, ub, guess;

            ub = _stepList.Count;

            // Lower-bound search: on exit lb is the first index whose TestID is not below findID,
            // or Count when all are smaller. For example, TestIDs [1, 4, 6] with 5 go guess 1 (4 <
            // 5, lb 2), then guess 2 (6 >= 5, ub 2), ending at lb 2.
            while (lb < ub)
            {
                guess = lb + (ub - lb) / 2;

                if (_stepList[guess].TestID < findID)
                {
                    lb = guess + 1;
                }
                else  // val <= collection[guess], so continue searching in [lb, guess - 1].
                {
                    ub = guess;
                }
            }

            if (lb < _stepList.Count && _stepList[lb].TestID == findID)
            {
                return _stepList[lb];
            }

            if (lb >= _stepList.Count)
            {
                _stepList.Add(testFunc);
            }
            else
            {
                _stepList.Insert(lb, testFunc);
            }

            _ = SortedFunctionList.FindOrAdd(testFunc);

            // Only a newly created subfunction gets a call node, numbered by the sequence's
            // GetNextID and added to the sequence's own Shapes.
            if (attachedSequence != null)
            {
                SubfunctionNode callNode = new SubfunctionNode(testFunc.FunctionName, string.Empty, attachedSequence.GetNextID(), diagnosticStep);
                attachedSequence.Shapes.Add(callNode);
            }

            return testFunc;
        }

        /// <summary>
        /// Returns null without searching when step, Converter or localShapes is null, or when the
        /// step's execution type is End. callingNode is read and replaced only when a new
        /// subfunction is created with an attached sequence.
        /// </summary>
        public DASH_Subfunction FindOrAdd(AbstractStep step, string faultCode, DASH_Subfunction attachedSequence, DASH_ShapeCollection localShapes, ref PathNode callingNode)
        {
            if (step == null || Converter == null || localShapes == null)
            {
                return null;
            }

            if (step.Execution.ExecutionType == ExecutionType.End)
            {
                return null;
            }

            int findID = step.ID;

            // Binary Search for the correct index
            int lb = 0, ub, guess;

            ub = _stepList.Count;

            // Same lower-bound search by StepID. With StepIDs [3, 7, 9], step 7 narrows to lb 1
            // and that entry is returned; step 8 ends at lb 2, so the new subfunction is inserted
            // before 9.
            while (lb < ub)
            {
                guess = lb + (ub - lb) / 2;

                if (_stepList[guess].StepID < findID)
                {
                    lb = guess + 1;
                }
                else  // val <= collection[guess], so continue searching in [lb, guess - 1].
                {
                    ub = guess;
                }
            }

            if (lb < _stepList.Count && _stepList[lb].StepID == findID)
            {
                return _stepList[lb];
            }

            // A new subfunction takes the converter's next prefix and the given fault code.
            DASH_Subfunction subfunction = new DASH_Subfunction(step, Converter, Converter.GetNextPrefix(), faultCode, out PathNode callNode);

            if (lb >= _stepList.Count)
            {
                _stepList.Add(subfunction);
            }
            else
            {
                _stepList.Insert(lb, subfunction);
            }

            _ = SortedFunctionList.FindOrAdd(subfunction);

            if (attachedSequence != null)
            {
                SubfunctionNode callereNode = new SubfunctionNode(subfunction.FunctionName, string.Empty, attachedSequence.GetNextID(), step);

                // Links the previous node in the chain to the new call node by name. callingNode
                // then becomes the call node's Next path, so the caller's next node attaches after
                // it.
                if (callingNode != null)
                {
                    callingNode.NextNodeID = callereNode.Name;
                }

                callingNode = callereNode.AddPathNode(PathType.Next);

                // The call node goes into localShapes, not into attachedSequence.Shapes as in
                // AddSequenceFunction.
                localShapes.Add(callereNode);
            }

            return subfunction;
        }

        /// <summary>
        /// A null step gives null; otherwise the private overload runs the same lower-bound search
        /// and returns null when no entry has that StepID.
        /// </summary>
        public DASH_Subfunction FindByStep(AbstractStep step)
        {
            if (step == null)
            {
                return null;
            }

            return FindByStep(step.ID);
        }

        private DASH_Subfunction FindByStep(int stepID)
        {
            // Binary Search for the correct index
            int lb = 0, ub, guess;

            ub = _stepList.Count;

            while (lb < ub)
            {
                guess = lb + (ub - lb) / 2;

                if (_stepList[guess].StepID < stepID)
                {
                    lb = guess + 1;
                }
                else  // val <= collection[guess], so continue searching in [lb, guess - 1].
                {
                    ub = guess;
                }
            }

            if (lb < _stepList.Count && _stepList[lb].StepID == stepID)
            {
                return _stepList[lb];
            }

            return null;
        }

        #region IXmlReader Members

        /// <summary>
        /// provides access to implementing classes to finish their object.
        /// </summary>
        /// <param name="reader"></param>
        public bool Import(MlReader reader, string NodeName)
        {
            // Only node_list elements are handled; any other element name returns false and adds
            // nothing.
            if (NodeName.Equals("node_list"))
            {
                DASH_Subfunction function = reader.ReadClassData<DASH_Subfunction>(NodeName);

                if (function != null)
                {
                    // Entries are appended in read order, so the StepID binary searches work only
                    // if node_list elements arrive in ascending StepID order.
                    _stepList.Add(function);
                    _ = SortedFunctionList.FindOrAdd(function);
                }
            }
            else
            {
                return false;
            }

            return true;
        }

        public void ReaderPostProcessing(MlReader reader)
        {
            // Parameters[0] must be a DASHConverter2; a null Parameters or another type leaves
            // Converter null.
            Converter = reader.Parameters?[0] as DASHConverter2;
        }

        #endregion IXmlReader Members

        #region IEnumerable<Step> Members

        public IEnumerator<DASH_Subfunction> GetEnumerator() => _stepList.GetEnumerator();

        #endregion IEnumerable<Step> Members

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator() => _stepList.GetEnumerator();

        #endregion IEnumerable Members

        /// <summary>
        /// Writes one localName element that wraps every subfunction's own DASH XML, in list order.
        /// </summary>
        public void WriteXml(XmlWriter writer, string localName)
        {
            writer.WriteStartElement(localName);

            foreach (DASH_Subfunction function in _stepList)
            {
                function.WriteDASHXml(writer);
            }

            writer.WriteEndElement();
        }
    }
}
