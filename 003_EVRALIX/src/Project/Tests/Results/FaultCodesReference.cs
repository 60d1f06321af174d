/*
 * Describes a fault-code results source: two flags plus a test-type attribute and value, on top of
 * the shared results reference. Each setter raises UpdateRequired only on a real change. The
 * values survive XML import and export and conversion from an older reference. Import and
 * WriteXmlValues use the same four element names, so a written reference reads back into the same
 * fields.
 */
using System;

namespace EVRALIX.Project.Tests.Results
{
    public class FaultCodesReference : TestResultsReference
    {
        #region Properties

        public override TestResultsType ResultsType
        {
            get { return TestResultsType.FaultCodes; }
        }

        /// <summary>
        /// Both flags default to true and both strings to empty. These defaults stay in place when
        /// the conversion source is not a FaultCodesReference.
        /// </summary>
        protected bool _unselectedCodes = true;
        public bool UnselectedCodes
        {
            get { return _unselectedCodes; }
            set
            {
                if (_unselectedCodes != value)
                {
                    _unselectedCodes = value; UpdateRequired = true;
                }
            }
        }

        protected bool _defineByEmpty = true;
        public bool DefineByEmpty
        {
            get { return _defineByEmpty; }
            set { if (_defineByEmpty != value) { _defineByEmpty = value; UpdateRequired = true; } }
        }

        protected string _testTypeAttribute = String.Empty;
        public string TestTypeAttribute
        {
            get { return _testTypeAttribute; }
            set { if (_testTypeAttribute != value) { _testTypeAttribute = value; UpdateRequired = true; } }
        }

        protected string _testTypeValue = String.Empty;
        public string TestTypeValue
        {
            get { return _testTypeValue; }
            set { if (_testTypeValue != value) { _testTypeValue = value; UpdateRequired = true; } }
        }
        #endregion

        public FaultCodesReference()
            : base()
        {
        }

        internal FaultCodesReference(TestResultsReference oldreference)
            : base(oldreference)
        {
            // All four values are copied only when the old reference is a FaultCodesReference.
            // Because the fields are assigned directly, the conversion itself never sets
            // UpdateRequired.
            FaultCodesReference reference = oldreference as FaultCodesReference;
            if (reference != null)
            {
                _unselectedCodes = reference.UnselectedCodes;
                _defineByEmpty = reference.DefineByEmpty;
                _testTypeAttribute = reference.TestTypeAttribute;
                _testTypeValue = reference.TestTypeValue;
            }
        }

        #region Xml Import Methods

        /// <summary>
        /// Each recognized node is read straight into its field, bypassing the setters, so
        /// importing leaves UpdateRequired alone. Nodes neither this class nor the base recognizes
        /// return false.
        /// </summary>
        public override bool Import(Xml.MlReader reader, string NodeName)
        {
            if (base.Import(reader, NodeName))
                return true;

            if (NodeName.Equals("UnselectedCodes"))
            {
                _unselectedCodes = reader.ReadBooleanNodeValue(NodeName);
            }
            else if (NodeName.Equals("DefineByEmpty"))
            {
                _defineByEmpty = reader.ReadBooleanNodeValue(NodeName);
            }
            else if (NodeName.Equals("TestTypeAttribute"))
            {
                // A missing text value is stored as an empty string, which keeps the string fields
                // non-null like their defaults.
                _testTypeAttribute = reader.ReadTextNodeValue(NodeName) ?? String.Empty;
            }
            else if (NodeName.Equals("TestTypeValue"))
            {
                _testTypeValue = reader.ReadTextNodeValue(NodeName) ?? String.Empty;
            }
            else
                return false;

            return true;
        }

        /// <summary>
        /// Writes the base values first, then the four fields in a fixed order. The flags appear as
        /// True or False.
        /// </summary>
        protected override void WriteXmlValues(System.Xml.XmlWriter writer)
        {
            base.WriteXmlValues(writer);
            writer.WriteElementString("UnselectedCodes", _unselectedCodes.ToString());
            writer.WriteElementString("DefineByEmpty", _defineByEmpty.ToString());
            writer.WriteElementString("TestTypeAttribute", _testTypeAttribute);
            writer.WriteElementString("TestTypeValue", _testTypeValue);
        }
        #endregion
    }
}
