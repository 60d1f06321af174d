/*
 * Describes one state of a design object, linking an item, an object and a set of function IDs,
 * and loads from XML or from a versioned binary record. Import handles one XML element per call,
 * and Read restores fields in the same order Write emits them.
 */
using EVRALIX.Collections;
using EVRALIX.Serialization;
using EVRALIX.Xml;

namespace EVRALIX.Project.Design;

public class ObjectState : IDSISerializer, IXmlReader
{
    private static readonly short FILEVER = 100;

    public int ID { get; set; } = 0;
    public int ObjectState_Ext_ID { get; set; } = 0;
    public string Name { get; set; } = string.Empty;

    public int Item_ID { get; set; } = 0;
    public int Object_ID { get; set; } = 0;
    /// <summary>
    /// Read replaces the whole list, while Import adds to it.
    /// </summary>
    public SortedIntList FunctionIDs { get; private set; } = new SortedIntList();

    public ObjectState()
    {

    }
    public void Read(EVRALIX.Serialization.ProjectReader reader)
    {
        // The version is read, but no field depends on it.
        short ver = reader.ReadInt16();
        ID = reader.ReadInt32();

        ObjectState_Ext_ID = reader.ReadInt32();
        Name = reader.ReadString();
        Item_ID = reader.ReadInt32();
        Object_ID = reader.ReadInt32();
        this.FunctionIDs = reader.ReadSortedIntList();

    }

    public int Write(EVRALIX.Serialization.ProjectWriter writer)
    {
        writer.Write(FILEVER);
        writer.Write(ID);

        writer.Write(ObjectState_Ext_ID);
        int byteCount = writer.WriteString(Name);
        writer.Write(Item_ID);
        writer.Write(Object_ID);
        byteCount += writer.WriteSortedIntList(this.FunctionIDs);
        // 18 counts the version and the four integers, including the 4-byte Item_ID and Object_ID
        // writes.
        return 18 + byteCount;
    }

    public bool Import(MlReader reader, string NodeName)
    {
        if (NodeName.Equals("ObjectState_ID"))
        {
            ID = reader.ReadIntNodeValue(NodeName);
        }
        else if (NodeName.Equals("ObjectState_Ext_ID"))
        {
            ObjectState_Ext_ID = reader.ReadIntNodeValue(NodeName);
        }
        else if (NodeName.Equals("Name"))
        {
            Name = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
        }
        else if (NodeName.Equals("Item_ID"))
        {
            // Text IDs go through the project loader; without a loader the value is 0.
            Item_ID = ProjectLoader.MainLoader?.GetItemID(reader.ReadTextNodeValue(NodeName) ?? string.Empty) ?? 0;
        }
        else if (NodeName.Equals("Object_ID"))
        {
            Object_ID = ProjectLoader.MainLoader?.SortedObjectIDs.FindorAddID(reader.ReadTextNodeValue(NodeName) ?? string.Empty) ?? 0;
        }
        else if (NodeName.Equals("Function_ID"))
        {
            // Each Function_ID element adds one entry, so repeated elements build up the list.
            int functionID = reader.ReadIntNodeValue(NodeName);
            this.FunctionIDs.Add(functionID);
        }
        else
        {
            // Unhandled element names return false so the caller can deal with them.
            return false;
        }

        return true;
    }
}
