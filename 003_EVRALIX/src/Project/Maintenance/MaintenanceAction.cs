using EVRALIX.Serialization;
using EVRALIX.Xml;

namespace EVRALIX.Project.Maintenance
{
    /// <summary>
    /// Describes a single action performed as part of a maintenance opperation. 
    /// </summary>
    public class MaintenanceAction : IXmlReader, IDSISerializer, IDSIEmbeddedSerializer
    {
        private static readonly short FILEVER = 100;
        private static readonly short EmbeddedFILEVER = 100;

        /// <summary>
        /// Spesifies the type of maintenance performed on the item. <seealso cref="MainType"/>
        /// </summary>
        public MainType MainteanceType { get; set; } = MainType.Replace;

        /// <summary>
        /// The design item that is being maintained
        /// </summary>
        public int DesignItem { get; set; }

        ///<summary>
        /// The probability of the item failing even if it has not been maintained for a specified delay time
        ///</summary>
        public double IsolatedFailProb { get; set; }

        /// <summary>
        /// Empty constructor
        /// </summary>
        public MaintenanceAction() { }

        /// <summary>
        /// Attempts to read an object of this type from the given reader.
        /// </summary>
        /// <param name="reader">The reader to load the item from</param>
        public void Read(ProjectReader reader)
        {
            var fileVersion = reader.ReadInt16();

            // The field order here must match Write exactly: version, type as one byte, item,
            // probability.
            MainteanceType = (MainType)reader.ReadByte();
            DesignItem = reader.ReadInt32();

            IsolatedFailProb = reader.ReadDouble();
        }

        /// <summary>
        /// Saves info about this object.
        /// </summary>
        /// <param name="writer">The project writer to save the data using.</param>
        /// <returns>The size of the output saved to disk in bytes.</returns>
        public int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);

            // The type is stored as a single byte, so MainType values outside 0 to 255 would not
            // round-trip.
            writer.Write((byte)MainteanceType);
            writer.Write(DesignItem);

            writer.Write(IsolatedFailProb);

            // Return value is the byte count: 2 + 1 + 4 + 8 = 15. It must stay in step with the
            // writes above.
            return sizeof(short) + sizeof(byte) + sizeof(int) + sizeof(double);
        }

        /// <summary>
        /// Attempts to read an object of this type from the given reader.
        /// </summary>
        /// <param name="reader">The reader to load the data from</param>
        public void ReadEmbeddedFormat(ProjectReader reader)
        {
            // The embedded layout has no maintenance type, so MainteanceType keeps whatever value
            // it had before this call, which is Replace on a new instance.
            var fileVersion = reader.ReadInt16();

            DesignItem = reader.ReadInt32();
            IsolatedFailProb = reader.ReadDouble();
        }

        /// <summary>
        /// Saves info about this object.
        /// </summary>
        /// <param name="writer">The project writer to save the data using.</param>
        /// <returns>The size of the output saved to disk in bytes.</returns>
        public int WriteEmbeddedFormat(ProjectWriter writer)
        {
            writer.Write(EmbeddedFILEVER);

            writer.Write(DesignItem);
            writer.Write(IsolatedFailProb);

            // Return value is the byte count: 2 + 4 + 8 = 14. It must be updated whenever a field
            // is added to the embedded layout.
            return sizeof(short) + sizeof(int) + sizeof(double);
        }



        bool IXmlReader.Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("Type"))
            {
                // An unparseable or empty value leaves the current type unchanged.
                if (MainTypeClass.TryParseXmlString(reader.ReadTextNodeValue(NodeName) ?? string.Empty, out MainType type))
                    MainteanceType = type;
            }
            else if (NodeName.Equals("DesignItem"))
            {
                // The item is stored by name in XML and resolved to an ID here. With no main
                // loader the ID falls back to 0.
                DesignItem = ProjectLoader.MainLoader?.GetItemID(reader.ReadTextNodeValue(NodeName) ?? string.Empty) ?? default;
            }

            else if (NodeName.Equals("IsolatedFailProb"))
            {
                IsolatedFailProb = reader.ReadDoubleNodeValue(NodeName);
            }

            else
                return false;

            // Returning true marks the node as consumed. Unknown nodes return false.
            return true;
        }
    }
}
