using EVRALIX.Project.Tests;
using EVRALIX.Serialization;
using EVRALIX.Xml;

/*
 * StateSettings.cs 
 * 
 * Description:
 * This class stores the enabled and disabled states and provides the methods for IDSISerializer and IXMlReader.
*/
namespace EVRALIX.Project.Tests
{
    /// <summary>
    /// TestDefinition for the <StateSettings> xml element
    /// </summary>
    public class StateSettings : IDSISerializer, IXmlReader
    {
        /// <summary>
        /// This is only for use in the serialization read routine.
        /// </summary>
        static readonly short FILEVER = 100;

        /// <summary>
        /// Actual states items enabled
        /// </summary>
        public TestStates EnabledStates { get; set; } = new TestStates();

        /// <summary>
        /// Actual states items disabled
        /// </summary>
        public TestStates DisabledStates { get; set; } = new TestStates();

        #region Constructors
        /// <summary>
        /// Default constructor
        /// </summary>
        public StateSettings()
        {
        }
        #endregion

        #region IDSISerializer Members

        /// <summary>
        /// Serialization read method
        /// </summary>
        /// <param name="reader">reader to read from</param>
        public void Read(ProjectReader reader)
        {
            // read the filever before writing the data, used in legacy.
            _ = reader.ReadInt16();

            // The ignored version short comes first, then Enabled before Disabled; Write must keep
            // this order.
            reader.ReadClassData<TestStates>(EnabledStates);
            reader.ReadClassData<TestStates>(DisabledStates);
        }

        /// <summary>
        /// Serialization write method
        /// </summary>
        /// <param name="writer">writer to write to</param>
        /// <returns>calculated byte size</returns>
        public int Write(ProjectWriter writer)
        {
            // write the filever before writing the data, used in legacy.
            writer.Write(FILEVER);
            // The 2 bytes are the version short, added to the sizes WriteObject reports.
            return 2 + writer.WriteObject(EnabledStates) + writer.WriteObject(DisabledStates);
        }
        #endregion

        #region IXmlReader Members
        /// <summary>
        /// Parses the xml file for this item.  Checks if is this class's responsibility using the NodeName as
        /// a filter.
        /// </summary>
        /// <param name="reader">reader to load from</param>
        /// <param name="NodeName">Name input</param>
        /// <returns>true - is handled, false otherwise</returns>
        public bool Import(MlReader reader, string NodeName)
        {
            // Contains, not Equals, so any node name holding "EnabledStates" is read as enabled.
            // Enabled is tested first, so a name holding both goes to enabled.
            if (NodeName.Contains("EnabledStates"))
                reader.ReadObjectData<TestStates>(EnabledStates, NodeName);
            else if (NodeName.Contains("DisabledStates"))
                reader.ReadObjectData<TestStates>(DisabledStates, NodeName);
            else
                return false;
            // didnt fail
            return true;
        }
        #endregion
    }
}
