/*
 * The implementation of a test as four collections: measurements, stimuli, resources and system
 * conditions. XML import appends each recognised child element to its collection. The binary form
 * writes the four collections in a fixed order after a version short. A file written at version
 * 100 has no conditions block, so Read skips it and leaves Conditions as the empty collection the
 * constructor created.
 */
using EVRALIX.Project.Tests.Implement.Details;
using EVRALIX.Serialization;
using EVRALIX.Xml;

namespace EVRALIX.Project.Tests.Implement
{
    public class TestImplementation : IXmlReader, IDSISerializer
    {
        public MeasurementCollection Measurements { get; set; }
        public StimulusCollection Stimuli { get; set; }
        public ResourceCollection Resources { get; set; }
        public SystemConditionCollection Conditions { get; set; }

        /// <summary>
        /// All four collections are created up front. Import and Read both add to or fill these
        /// existing instances.
        /// </summary>
        public TestImplementation()
        {
            Measurements = new MeasurementCollection();
            Stimuli = new StimulusCollection();
            Resources = new ResourceCollection();
            Conditions = new SystemConditionCollection();
        }

        #region IXmlReader Members

        public bool Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("Measurement"))
            {
                // When ReadClassData returns null, nothing is added, but the element still counts
                // as handled and the method returns true.
                Measurement? measurement = reader.ReadClassData<Measurement>(NodeName);
                if (measurement != null)
                {
                    Measurements.Add(measurement);
                }
            }
            else if (NodeName.Equals("Stimulus"))
            {
                Stimulus? stimulus = reader.ReadClassData<Stimulus>(NodeName);
                if (stimulus != null)
                {
                    Stimuli.Add(stimulus);
                }
            }
            else if (NodeName.Equals("Resource"))
            {
                Resource? resource = reader.ReadClassData<Resource>(NodeName);
                if (resource != null)
                {
                    Resources.Add(resource);
                }
            }
            else if (NodeName.Equals("Condition"))
            {
                SystemCondition? condition = reader.ReadClassData<SystemCondition>(NodeName);
                if (condition != null)
                {
                    Conditions.Add(condition);
                }
            }
            else
            {
                return false;
            }

            return true;
        }

        #endregion

        #region IDSIReader Members

        /// <summary>
        /// Reads in Write's order: measurements, stimuli, resources, then conditions. Each call is
        /// passed the existing collection object.
        /// </summary>
        public void Read(ProjectReader reader)
        {
            short fileVer = reader.ReadInt16();

            reader.ReadClassData<MeasurementCollection>(Measurements);
            reader.ReadClassData<StimulusCollection>(Stimuli);
            reader.ReadClassData<ResourceCollection>(Resources);

            // Conditions are read only for versions above 100. Version 101 is what Write now
            // stamps.
            if (fileVer > 100)
            {
                reader.ReadClassData<SystemConditionCollection>(Conditions);
            }
        }

        #endregion

        #region IDSIWriter Members
        /// <summary>
        /// Must stay above 100 so that Read picks up the Conditions block this method writes.
        /// </summary>
        private static readonly short FILEVER = 101;
        public int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);

            int size = writer.WriteObject(Measurements);
            size = writer.WriteObject(Stimuli);
            size = writer.WriteObject(Resources);
            size = writer.WriteObject(Conditions);

            return 2 + size;
        }

        #endregion
    }
}
