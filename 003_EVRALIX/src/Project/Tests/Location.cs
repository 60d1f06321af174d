using System.IO;
using EVRALIX.Serialization;
using EVRALIX.Xml;

/*
 * Location.cs 
 * 
 * Description:
 *      This is the location class for all io and items. This is used in the
 *      Parameter class for setting up the associations.
 * 
 ***********************************************************************/
namespace EVRALIX.Project.Tests
{
    /// <summary>
    /// This class is used to store a pointer to the actual object within the 
    /// DiagML file and provide the Serialization methods to read/write.
    /// </summary>
    public class Location : IDSISerializer, IXmlReader
    {
        /// <summary>
        /// File Version information used for checking old file formats against newer code.
        /// </summary>
        static readonly short FILEVER = 100;

        /// <summary>
        /// ID to point to locations
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// Type of ID: Item, Net, or IoObject
        /// </summary>
        public LocationType LocationType { get; set; }

        #region Constructors
        /// <summary>
        /// Default Constructor
        /// </summary>
        public Location()
        {
        }
        #endregion

        #region IDSISerializer Members

        /// <summary>
        /// This is custom designed read method for the Location class.
        /// </summary>
        /// <param name="reader">reader to load from.  The Location does not
        /// use any of the string tables in the Project File.</param>
        public void Read(ProjectReader reader)
        {
            // read the filever before writing the data, used in legacy.
            _ = reader.ReadInt16();
            // The leading version short is read and discarded; the layout is a 2-byte version, a
            // 4-byte ID, then a 1-byte type.
            ID = reader.ReadInt32();
            // The byte is cast unchecked, so an unknown type number yields an undefined
            // LocationType.
            LocationType = (LocationType)reader.ReadByte();
        }

        /// <summary>
        /// This is custom designed write method for the Location class.
        /// </summary>
        /// <param name="writer">writer to dump to.  The Location does not
        /// use any of the string tables in the Project File.</param>
        /// <returns>calculated byte count</returns>
        public int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            writer.Write(ID);
            writer.Write((byte)LocationType);
            // The 7 bytes are 2 for the version, 4 for the ID and 1 for the type; keep this in
            // step with the writes above.
            return 7;
        }
        #endregion

        /// <summary>
        /// Overriden ToString for debugging in Visual Studio.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return "Location " + this.LocationType.ToString() + ": " + ID.ToString();
        }

        #region IXmlReader Members

        /// <summary>
        /// This is the XML load data methods.  This creates the Location object
        /// from the Xml stream.
        /// </summary>
        /// <param name="reader">reader to import from</param>
        /// <param name="NodeName">Node name to import</param>
        /// <returns>true - is one of the good keys</returns>
        bool IXmlReader.Import(MlReader reader, string NodeName)
        {
            // Node names are matched exactly and case sensitively; the last matching node decides
            // both ID and type.
            if (NodeName.Equals("IoObject_ID"))
            {
                // Without a main loader the ID falls back to 0.
                ID = ProjectLoader.MainLoader?.SortedIoObjectIDs.FindorAddID(reader.ReadTextNodeValue(NodeName) ?? string.Empty) ?? 0;
                LocationType = LocationType.IoObject;
            }
            else if (NodeName.Equals("Item_ID"))
            {
                // Item IDs go through GetItemID, unlike the others, which find or add into a
                // sorted ID table.
                ID = ProjectLoader.MainLoader?.GetItemID(reader.ReadTextNodeValue(NodeName) ?? string.Empty) ?? 0;
                LocationType = LocationType.Item;
            }
            else if (NodeName.Equals("Object_ID"))
            {
                ID = ProjectLoader.MainLoader?.SortedObjectIDs.FindorAddID(reader.ReadTextNodeValue(NodeName) ?? string.Empty) ?? 0;
                LocationType = LocationType.ItemObject;
            }
            else if (NodeName.Equals("Net_ID"))
            {
                ID = ProjectLoader.MainLoader?.SortedNetIDs.FindorAddID(reader.ReadTextNodeValue(NodeName) ?? string.Empty) ?? 0;
                LocationType = LocationType.Net;
            }
            else
                return false;

            // didnt fail.
            return true;
        }
        #endregion
    }
}
