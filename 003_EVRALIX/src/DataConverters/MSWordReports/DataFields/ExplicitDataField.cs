using System;
using System.Linq;
using System.Xml;
using EVRALIX.DataConverters.MSWordReports.Enums;
using EVRALIX.Xml;

namespace EVRALIX.DataConverters.MSWordReports.DataFields
{
    /// <summary>
    /// ExplicitDataField: a piece of data with a name, a data type and a value
    /// </summary>
    /// data source explicit, i.e. data explicitly provided at the point of use as opposed to derived (e.g. from structures in the database)
    /// name: unique identifier for the data field
    /// description: human readable description of the data field
    // data type: type of data
    /// field value: explicitly provided text
    public class ExplicitDataField : DataField
    {
        /// <summary>
        /// This field type always reports Explicit as its source.
        /// </summary>
        public override DataFieldSource Source { get { return DataFieldSource.Explicit; } }

        string _fieldValue = null;

        public string FieldValue
        {
            get { return _fieldValue; }
            set
            {
                // An assignment equal to the current value does not set UpdateRequired.
                if (_fieldValue == value)
                    return;

                _fieldValue = value;
                UpdateRequired = true;
            }
        }

        public ExplicitDataField()
        {
            // Starts as an empty string, so FillValue never writes null from a default instance.
            _fieldValue = string.Empty;
        }

        public ExplicitDataField(string fieldValue, string name, string description)
                 :  base(name, description)
        {
            // Constructors set the backing field directly, so UpdateRequired is not raised on
            // construction.
            _fieldValue = fieldValue;
        }

        public ExplicitDataField(ExplicitDataField field)
            : base(field)
        {
            _fieldValue = field._fieldValue;
        }

        /// <summary>
        /// Base elements are tried first. Only a "FieldValue" node is handled here, and any other
        /// unknown node returns false. A missing text value becomes an empty string.
        /// </summary>
        public override bool Import(MlReader reader, string NodeName)
        {
            if (base.Import(reader, NodeName))
                return true;

            if (NodeName.Equals("FieldValue"))
            {
                _fieldValue = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else
                return false;

            return true;
        }

        protected override void WriteXmlElements(XmlWriter writer)
        {
            base.WriteXmlElements(writer);
            // The element name must match the one read in Import so that values survive a save and
            // reload.
            writer.WriteElementString("FieldValue", _fieldValue);
        }

        /// <summary>
        /// Replaces the bookmark text with the stored value and always reports success.
        /// </summary>
        public override bool FillValue(DataFieldRange bookmark)
        {
            bookmark.Text = _fieldValue;
            return true;
        }

        public override DataField Clone()
        {
            return new ExplicitDataField(this);
        }
    }
}
