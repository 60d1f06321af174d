/*
 * Describes one step in building a subset of root failures: a position (Index), an operator and
 * the ID of a selection set. Changing any of these through its property sets UpdateRequired, which
 * raises UpdateStateChanged only when the flag actually changes. CompileIntoSubset looks up the
 * referenced set in the diagnostic's collection and compiles it against the design. It then adds,
 * subtracts or intersects that set's failures with the supplied root-failure list. The same three
 * values round-trip through XML attributes and through an 11-byte binary record.
 */
using EVRALIX.Collections;
using EVRALIX.Serialization;
using EVRALIX.Workbench;
using EVRALIX.Xml;
using System;
using System.Xml;

namespace EVRALIX.Project.Subsets
{
    /// <summary>
    /// The SelectionSetCombination class is where a selection set is combined with others to 
    /// arrive eventauly at a compiled subset of failures
    /// </summary>
    public class SelectionSetCombination : IDisposable, IXmlReader, IXmlReaderPreProcess, IDSISerializer
    {
        private static readonly short FILEVER = 100;
        private SubsetOperator _operator;

        private bool updateRequired;
        public event EventHandler UpdateStateChanged;

        public SelectionSetCombination()
        {
        }

        public SelectionSetCombination(int index, SubsetOperator subsetOperator, int selectionSetID)
        {
            Index = index;
            Operator = subsetOperator;
            SelectionSetID = selectionSetID;
        }

        private void OnUpdateStateChanged(EventArgs e)
        {
            UpdateStateChanged?.Invoke(this, e);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (UpdateStateChanged != null)
                {
                    foreach (EventHandler del in UpdateStateChanged.GetInvocationList())
                    {
                        UpdateStateChanged -= del;
                    }
                }
            }
        }

        #region Properties -----------------------------------
        /// <summary>
        /// -1 means no position has been assigned.
        /// </summary>
        private int _index = -1;
        public int Index
        {
            get { return _index; }
            set
            {
                if (_index == value)
                    return;
                _index = value;
                UpdateRequired = true;
            }
        }

        public SubsetOperator Operator
        {
            get { return _operator; }
            set
            {
                if (_operator == value)
                    return;
                _operator = value;
                UpdateRequired = true;
            }
        }

        /// <summary>
        /// -1 means no selection set is referenced.
        /// </summary>
        private int _selectionSetID = -1;
        public int SelectionSetID
        {
            get { return _selectionSetID; }
            set
            {
                if (_selectionSetID == value)
                    return;
                _selectionSetID = value;
                UpdateRequired = true;
            }
        }

        /// <summary>
        /// Only a real change of value raises UpdateStateChanged; repeated sets of the same value
        /// are silent.
        /// </summary>
        public bool UpdateRequired
        {
            get { return updateRequired; }
            set
            {
                if (updateRequired != value)
                {
                    updateRequired = value;
                    OnUpdateStateChanged(EventArgs.Empty);
                }
            }
        }

        public void ResetUpdateRequired()
        {
            updateRequired = false;
        }

        #region Event Handlers ------------------------------
        /// <summary>
        /// Any change reported through this handler marks the combination as needing an update.
        /// </summary>
        private void Object_UpdateStateChanged(Object sender, EventArgs e)
        {
            UpdateRequired = true;
        }
        #endregion
        #endregion

        #region Public Methods ---------------------------
        /// <summary>
        /// Returns without doing anything if the diagnostic, its design or the referenced set is
        /// missing. The set is compiled before the operator is applied, and the result is written
        /// into rootFailures. An operator value other than the three cases leaves rootFailures
        /// untouched.
        /// </summary>
        internal void CompileIntoSubset(WorkbenchDiagnostic diagnostic, SortedIntList rootFailures, SubsetRootFailureType rootFailureType)
        {
            if (diagnostic == null)
                return;
            ProjectData design = diagnostic.Design;
            if (design == null)
                return;
            SelectionSet ss = diagnostic.SelectionSets.Find(_selectionSetID);
            if (ss == null)
                return;
            ss.Compile(design);

            switch (Operator)
            {
                case SubsetOperator.Add:
                    {
                        ss.AddSelectionSet(design, rootFailures, rootFailureType);
                        break;
                    }
                case SubsetOperator.Subtract:
                    {
                        ss.SubtractSelectionSet(design, rootFailures, rootFailureType);
                        break;
                    }
                case SubsetOperator.Intersection:
                    {
                        ss.IntersectSelectionSet(design, rootFailures, rootFailureType);
                        break;
                    }
            }
        }
        #endregion

        #region IXMLReader Implementation ------------------------------
        /// <summary>
        /// Assigns the fields directly, bypassing the setters, so loading does not set
        /// UpdateRequired or raise events. If the Operator attribute fails to parse, the current
        /// operator is kept.
        /// </summary>
        public void InitializeReader(MlReader reader)
        {
            _index = reader.ReadAttributeIntValue("Index");
            SubsetOperator myOp;
            if (SubsetOperatorClass.TryParseString(reader.ReadAttributeTextValue("Operator"), out myOp))
                _operator = myOp;
            _selectionSetID = reader.ReadAttributeIntValue("ID");
        }

        /// <summary>
        /// A combination has no child nodes to import, so every node name is declined.
        /// </summary>
        public bool Import(MlReader reader, string NodeName)
        {
            return false;
        }

        /// <summary>
        /// The attribute names here must match those read in InitializeReader.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("Combination");
            writer.WriteAttributeString("Index", _index.ToString());
            writer.WriteAttributeString("Operator", _operator.ToXmlString());
            writer.WriteAttributeString("ID", _selectionSetID.ToString());
            writer.WriteEndElement();
        }
        #endregion

        #region IDSISerializer Implementation ------------------------------
        /// <summary>
        /// Layout matches Write: Int16 version (ignored), Int32 index, one byte for the operator,
        /// Int32 selection-set ID. Fields are set directly, so UpdateRequired is not touched.
        /// </summary>
        public void Read(ProjectReader reader)
        {
            // Read the version number
            reader.ReadInt16();  // for version in the future

            _index = reader.ReadInt32();
            _operator = (SubsetOperator)reader.ReadByte();
            _selectionSetID = reader.ReadInt32();
        }

        public int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);

            writer.Write(_index);
            writer.Write((byte)_operator);
            writer.Write(_selectionSetID);

            // return the number of bytes written
            return 11;
        }
        #endregion
    }
}
