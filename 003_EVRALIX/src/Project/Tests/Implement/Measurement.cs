using System;
using System.Xml;
using EVRALIX.Project.Types;
using EVRALIX.Serialization;
using EVRALIX.Xml;

namespace EVRALIX.Project.Tests.Implement
{
    /// <summary>
    /// The Measurement project element represents a named measurement in a test plan.  
    /// Each measurement can only be made once during a Test.  
    /// <br/> 
    /// Measurements may be used to make additional measurements as Limit_Sets are executed.
    /// <br/>
    /// A Measurement is identified by a Required Measurement_ID element.  
    /// <br/>
    /// Measurements may optionally have a Measurement_Ext_ID attribute, a Label 
    /// element, a Description element, a Units value element, a Location element 
    /// (represented as a string value, and a category element, and a Position element.  
    /// </summary>
    public class Measurement : IDSISerializer, IXmlReader 
    {
        /// <summary>
        /// The Measurement_ID element is a unique value assigned to a measurment.
        /// </summary>
        public string Measurement_ID { get; set; } = string.Empty;
        /// <summary>
        /// The ID is a local version of the Measurement_ID/Measurement_Ext_ID assigned consistently in a given session
        /// </summary>
        public int ID { get; set; }
        /// <summary>
        /// A string used to define an extended identifier for the Measurement.  This 
        /// value is expected to be used for mapping measurements to other pre-defined 
        /// sets of measurements based on an external equipment, measurement set, or 
        /// project naming convention.
        /// </summary>
        public string Measurement_Ext_ID { get; set; } = string.Empty;
        /// <summary>
        /// An optional longer name, not intended to be displayed on status panels.
        /// </summary>
        public string Label { get; set; } = string.Empty;
        /// <summary>
        /// An optional textual description of the measurement and what it does.
        /// </summary>
        public string Description { get; set; } = string.Empty;
        /// <summary>
        /// An optional textual description of the physical location of the 
        /// measurement on the system under test.  This description may include 
        /// item reference designators associated with the item under test.
        /// </summary>
        public MeasurementLocation Location { get; set; } = new MeasurementLocation();
        /// <summary>
        /// An optional category element, used to group similar types of measurements
        /// together i.e. Power, analog-signal, test-signal.
        /// </summary>
        public string Category { get; set; } = string.Empty;
        /// <summary>
        /// An optional position element specifying the measurment row position 
        /// intended for display on a test-station status panel.
        /// </summary>
        public string Position { get; set; } = string.Empty;
        /// <summary>
        /// An optional units element to store the units of measure (or expression) for 
        /// which the measurement result was recorded.
        /// </summary>
        /// 
        public string Units { get; set; } = string.Empty;
        /// <summary>
        /// A cache for the current value of the measurement
        /// </summary>
        public string MeasuredValue { get; set; } = string.Empty;
        /// <summary>
        /// A flag which when set is a hint that the measured value persists after 
        /// the test completes, e.g. a power supply control that defines the state 
        /// of power and does not power down when the test ends.
        /// </summary>
        public bool ValuePersists { get; set; }
        /// <summary>
        /// A simple constructor that will preload the 
        /// the measurement with empty strings.
        /// </summary>
        public Measurement()
        {
        }

        /// <summary>
        /// Version 101 added ValuePersists. Read skips that field for older data.
        /// </summary>
        private static readonly Int16 FILEVER = 101;
        public void Read(ProjectReader reader)
        {
            // Unlike the other types, this version is checked, because ValuePersists is
            // conditional on it.
            short ver = reader.ReadInt16(); // file version
            ID = reader.ReadInt32();
            Measurement_ID = reader.ReadString();
            Measurement_Ext_ID = reader.ReadString();
            Label = reader.ReadString();
            Description = reader.ReadString();
            // Fills the existing Location object instead of replacing it.
            reader.ReadClassData<MeasurementLocation>(Location);
            Position = reader.ReadString();
            Category = reader.ReadString();
            Units = reader.ReadString();
            // older file versions do not store ValuePersists
            if (ver >= 101)
                ValuePersists = reader.ReadBoolean();
        }

        public Int32 Write(ProjectWriter writer)
        {
            // ID is written, unlike in XML export, so binary data keeps the session integer ID.
            writer.Write(FILEVER);
            writer.Write(ID);
            Int32 len = writer.WriteString(Measurement_ID);
            len += writer.WriteString(Measurement_Ext_ID);
            len += writer.WriteString(Label);
            len += writer.WriteString(Description);
            len += writer.WriteObject(Location);
            len += writer.WriteString(Position);
            len += writer.WriteString(Category);
            len += writer.WriteString(Units);
            writer.Write(ValuePersists);
            // 2 covers only the version. The 4-byte ID and the 1-byte flag are not added.
            return (2 + len);
        }

        #region --- IXmlReader implementation ---
        bool IXmlReader.Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("Measurement_ID"))
            {
                Measurement_ID = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
                // The measurement registers itself with its ID string, so limits resolving the
                // same string get the same integer. ID falls back to 0 when no loader is active.
                ID = ProjectLoader.MainLoader?.SortedMeasurementIDs.FindorAddID(Measurement_ID, this) ?? 0;
            }
            else if (NodeName.Equals("Measurement_Ext_ID"))
                Measurement_Ext_ID = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals("Label"))
                Label = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals("Description"))
                Description = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals("Location"))
                reader.ReadObjectData<MeasurementLocation>(Location, NodeName);
            else if (NodeName.Equals("Position"))
                Position = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals("Category"))
                Category = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals("Units"))
                Units = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals("ValuePersists"))
                ValuePersists = reader.ReadBooleanNodeValue(NodeName);
            else
                return false;
            return true;
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("Measurement");
            writer.WriteElementString("Measurement_ID", Measurement_ID);
            writer.WriteElementString("Measurement_Ext_ID", Measurement_Ext_ID);
            writer.WriteElementString("Label", Label);
            writer.WriteElementString("Description", Description);
            Location.WriteXml(writer);
            writer.WriteElementString("Position", Position);
            writer.WriteElementString("Category", Category);
            writer.WriteElementString("Units", Units);
            // The flag is lowercased to "true" or "false".
            writer.WriteElementString("ValuePersists", ValuePersists.ToString().ToLower());
            writer.WriteEndElement();
        }
        #endregion
    }
}
