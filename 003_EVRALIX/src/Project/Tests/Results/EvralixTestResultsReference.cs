/*
 * Adds one flag, OverrideFileMatchType, to the file-based results reference. The flag defaults to
 * true and is kept through XML import and export, through embedded binary serialization, and
 * through conversion from an older reference.
 */
using EVRALIX.Serialization;
using System.Xml;

namespace EVRALIX.Project.Tests.Results
{
    public class EvralixTestResultsReference : FileTestResultsTypes, IDSIEmbeddedSerializer
    {
        public override TestResultsType ResultsType
        {
            get { return TestResultsType.EVRALIX; }
        }

        bool _overrideFileMatchType = true;
        public bool OverrideFileMatchType
        {
            get { return _overrideFileMatchType; }
            set
            {
                // UpdateRequired is set only when the flag really changes.
                if (_overrideFileMatchType != value)
                {
                    _overrideFileMatchType = value; UpdateRequired = true;
                }
            }
        }

        public EvralixTestResultsReference()
            : base()
        {
        }

        /// <summary>
        /// Copies the flag only when the old reference is of this same type. Any other kind of
        /// reference resets it to true.
        /// </summary>
        internal EvralixTestResultsReference(TestResultsReference oldreference)
            : base(oldreference)
        {
            EvralixTestResultsReference reference = oldreference as EvralixTestResultsReference;
            if (reference != null)
            {
                _overrideFileMatchType = reference.OverrideFileMatchType;
            }
            else
            {
                _overrideFileMatchType = true;
            }
        }

        #region Xml Import Methods

        /// <summary>
        /// The base class gets the first chance at each node. For a node neither class recognizes,
        /// false is returned so the caller knows it was not consumed.
        /// </summary>
        public override bool Import(Xml.MlReader reader, string NodeName)
        {
            if (base.Import(reader, NodeName))
                return true;

            if (NodeName.Equals("OverrideFileMatchType"))
            {
                // The field is set directly, so importing does not raise UpdateRequired.
                _overrideFileMatchType = reader.ReadBooleanNodeValue(NodeName);
            }
            else
                return false;

            return true;
        }

        protected override void WriteXmlValues(XmlWriter writer)
        {
            base.WriteXmlValues(writer);
            writer.WriteElementString("OverrideFileMatchType", _overrideFileMatchType.ToString());
        }
        #endregion

        #region Embedded Serialization Methods

        readonly static short EmbeddedFILEVER = 100;

        /// <summary>
        /// Reads in the same order that WriteEmbeddedFormat writes: base data, then a version
        /// number that is skipped, then the flag. Changing one side without the other would
        /// misalign the stream.
        /// </summary>
        public override void ReadEmbeddedFormat(ProjectReader reader)
        {
            base.ReadEmbeddedFormat(reader);
            reader.ReadInt16(); // embedded version
            _overrideFileMatchType = reader.ReadBoolean();
        }

        public override int WriteEmbeddedFormat(ProjectWriter writer)
        {
            int written = base.WriteEmbeddedFormat(writer);
            writer.Write(EmbeddedFILEVER);
            writer.Write(_overrideFileMatchType);

            // The 3 covers two bytes for the version short and one for the flag, since neither
            // writer.Write call adds to written.
            return 3 + written;
        }
        #endregion
    }
}
