using System;
using EVRALIX.Serialization;
using EVRALIX.Xml;
using EVRALIX.Project.Design.symbols;

/*
 * Object_View.cs 
 * 
 * Description:
 *      This class is used to store the views for an Item Object.  The
 *      Item Object specified the object from the HDA and the Object View
 *      adds the additional information to make the graph view.
 * 
 ***********************************************************************/
namespace EVRALIX.Project.Tests
{
    /// <summary>
    /// This class is used to store an individual View for an individual
    /// Item Object.  This class also implements the methods for reading
    /// and writing it's class information.  This data is stored in the 
    /// H.Views tag for each Item Object as a ModelView tag.
    /// </summary>
    public class Object_View : IDSISerializer, IXmlReader
    {
        /// <summary>
        /// File Version information used for checking old file formats against newer code.
        /// </summary>
        static readonly short FILEVER = 100;

        #region Local Members
        /// <summary>
        /// Item ID to use in H
        /// </summary>
        public int Item_ID { get; set; }

        /// <summary>
        /// Object ID to use in M
        /// </summary>
        public int Object_ID { get; set; }

        /// <summary>
        /// This is the Object view name.   This is not used by the 
        /// DiagML application but rather for user customizations, 
        /// however, the following views are concieveably useful:
        /// Analog, Digital, Power, and Testability
        /// </summary>
        public string ViewName { get; set; } = string.Empty;

        /// <summary>
        /// The shape representing the view.
        /// </summary>
        public ShapeView? ShapeView { get; set; }
        #endregion

        #region Constructors
        /// <summary>
        /// Default Constructor 
        /// </summary>
        public Object_View()
        {
        }
        #endregion

        #region IDSISerializer methods
        /// <summary>
        /// This method reads the object view class from the DiagML Project File Format.
        /// </summary>
        /// <param name="reader">reader to read from</param>
        public void Read(ProjectReader reader)
        {
            // read the filever before writing the data, used in legacy.
            _ = reader.ReadInt16();

            // The version short above is ignored; field order must match Write exactly.
            Item_ID = reader.ReadInt32();
            // ShapeView is neither read nor written, so it is lost in a binary round trip.
            Object_ID = reader.ReadInt32();
            // Force the strings to be embedded here
            ViewName = reader.ReadString();
        }
        /// <summary>
        /// This method writes the object view class to the DiagML Project File Format.
        /// </summary>
        /// <param name="writer">writter to write the data to.</param>
        /// <returns>calculated byte size</returns>
        public int Write(ProjectWriter writer)
        {
            // The layout is a 2-byte version, two 4-byte IDs, then the embedded view name.
            writer.Write(FILEVER);
            writer.Write(Item_ID);
            writer.Write(Object_ID);
            // Force the strings to be embedded here
            int buffsize = writer.WriteString(ViewName);

            // The 10 bytes cover the version and the two IDs; the string's own size is added from
            // WriteString.
            return 10 + buffsize;
        }
        #endregion

        /// <summary>
        /// Overriden ToString for display in Visual Studio
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return "Object_View = " + ViewName;
        }

        #region IXmlReader Members
        /// <summary>
        /// This Import method is used to populate an Object_View from a 
        /// DiagML Xml file.
        /// </summary>
        /// <param name="reader">reader to get the data</param>
        /// <param name="NodeName">node name to import</param>
        /// <returns>True if value is one the keys</returns>
        public bool Import(MlReader reader, string NodeName)
        {
            // Unresolved IDs become 0 when there is no main loader.
            if (NodeName.Equals("Item_ID"))
                Item_ID = ProjectLoader.MainLoader?.GetItemID(reader.ReadTextNodeValue(NodeName) ?? string.Empty) ?? 0;
            else if (NodeName.Equals("Object_ID"))
                Object_ID = ProjectLoader.MainLoader?.SortedObjectIDs.FindorAddID(reader.ReadTextNodeValue(NodeName) ?? string.Empty) ?? 0;
            else if (NodeName.Equals("ViewName"))
                ViewName = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else
                return false;

            // Returning true tells the caller the node was consumed; false lets another reader try
            // it.
            return true;
        }
        #endregion
    }
}
