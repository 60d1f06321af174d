/*
 * Extends a file-based test results reference with an ATML match type, which is carried through
 * construction, conversion from another reference, XML import and XML export. Only the property
 * setter raises UpdateRequired; the constructors and Import write the field directly.
 */
using EVRALIX.Xml;
using System.Xml;

namespace EVRALIX.Project.Tests.Results
{
    public class AtmlTestResultsReference : FileTestResultsTypes
    {
        public override TestResultsType ResultsType { get { return TestResultsType.Atml; } }

        public ATMLMatchType AtmlMatchType
        {
            get => _atmlMatchType;
            set
            {
                // Assigning the current value returns early, so UpdateRequired is raised only by a
                // real change.
                if (_atmlMatchType == value)
                    return;
                _atmlMatchType = value;
                UpdateRequired = true;
            }
        }
        public AtmlTestResultsReference()
            : base()
        {
            _atmlMatchType = ATMLMatchType.TestID;
        }

        internal AtmlTestResultsReference(TestResultsReference oldreference)
            : base(oldreference)
        {
            // Converting from another ATML reference keeps its match type; any other kind of
            // reference gets TestID, the same as a new one.
            if (oldreference is AtmlTestResultsReference reference)
            {
                _atmlMatchType = reference.AtmlMatchType;
            }
            else
            {
                _atmlMatchType = ATMLMatchType.TestID;
            }
        }

        public override bool Import(MlReader reader, string NodeName)
        {
            // Base elements are tried first, and only names the base rejects reach the
            // AtmlMatchType check.
            if (base.Import(reader, NodeName))
            {
                return true;
            }
            if (NodeName.Equals("AtmlMatchType"))
            {
                _atmlMatchType = ATMLMatchTypeClass.ParseString(reader.ReadTextNodeValue(NodeName) ?? string.Empty);
            }
            else
            {
                return false;
            }
            return true;
        }

        protected override void WriteXmlValues(XmlWriter writer)
        {
            base.WriteXmlValues(writer);
            writer.WriteElementString("AtmlMatchType", _atmlMatchType.ToXmlString());
        }

        private ATMLMatchType _atmlMatchType;
    }
}
