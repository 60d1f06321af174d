/*
 * Abstract base for results references that point at a file-based source. It adds a reference kind
 * and a reference string to the shared results reference. Setters flag UpdateRequired only on
 * change. Both values round-trip through XML and are copied when converting from another reference
 * in this family.
 */
using EVRALIX.Serialization;
using System;
using System.Xml;

namespace EVRALIX.Project.Tests.Results
{
    public abstract class FileTestResultsTypes : TestResultsReference
    {
        #region Properties

        private ResultsReferenceType referenceType;
        public ResultsReferenceType ReferenceType
        {
            get { return referenceType; }
            set
            {
                if (referenceType != value)
                {
                    referenceType = value; UpdateRequired = true;
                }
            }
        }

        private String resultsReference = String.Empty;
        public String ResultsReference
        {
            get { return resultsReference; }
            set
            {
                if (resultsReference != value)
                {
                    resultsReference = value; UpdateRequired = true;
                }
            }
        }
        #endregion

        public FileTestResultsTypes()
            : base()
        {
        }

        /// <summary>
        /// The private fields are copied directly, so conversion never sets UpdateRequired. A
        /// source outside this family leaves the kind at its default and the string empty.
        /// </summary>
        internal FileTestResultsTypes(TestResultsReference oldreference)
            : base(oldreference)
        {
            FileTestResultsTypes reference = oldreference as FileTestResultsTypes;
            if (reference != null)
            {
                referenceType = reference.referenceType;
                resultsReference = reference.resultsReference;
            }
        }

        #region Xml Import Methods

        public override bool Import(Xml.MlReader reader, string NodeName)
        {
            if (base.Import(reader, NodeName))
                return true;

            if (NodeName.Equals("ReferenceType"))
            {
                // Null text becomes an empty string before parsing, so ParseString never receives
                // null. The value is written back with ToXmlString in WriteXmlValues.
                string referenceName = reader.ReadTextNodeValue(NodeName) ?? String.Empty;
                this.referenceType = ResultsReferenceTypeClass.ParseString(referenceName);
            }
            else if (NodeName.Equals("ResultsReference"))
            {
                this.resultsReference = reader.ReadTextNodeValue(NodeName) ?? String.Empty;
            }
            else
                return false;

            return true;
        }

        protected override void WriteXmlValues(XmlWriter writer)
        {
            // Base elements are written before these two, in the same order the derived classes
            // then extend.
            base.WriteXmlValues(writer);
            writer.WriteElementString("ReferenceType", this.referenceType.ToXmlString());
            writer.WriteElementString("ResultsReference", resultsReference);
        }
        #endregion
    }
}
